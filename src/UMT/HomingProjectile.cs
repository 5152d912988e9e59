using System.Linq;
using UnityEngine;
using Landfall.TABS;

namespace CustomClass
{
    public class HomingProjectile : MonoBehaviour
    {
        public float force = 10f;

        /// <summary>
        /// Each physics step pulls the projectile toward the nearest active unit of the other team;
        /// with no such unit its velocity is left as it is.
        /// </summary>
        public void FixedUpdate()
        {
            Team team = GetComponent<TeamHolder>().team;
            Unit target = UnityEngine.Object.FindObjectsOfType<Unit>().Where(u => u.Team != team)
                .OrderBy(u => (u.transform.position - transform.position).magnitude).FirstOrDefault();
            if (target != null)
                GetComponent<Rigidbody>().velocity += (target.transform.position - transform.position).normalized * (force * Time.fixedDeltaTime);
        }
    }
}
