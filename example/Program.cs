// The host's part, as BepInEx plays it in the game: the mod's assembly, found beside the program as
// a plug-in is in BepInEx's plugins folder, is handed to the chainloader, which starts it.
using System.Reflection;
using BepInEx.Bootstrap;

Chainloader.LoadPlugins(Assembly.Load("UMT"));
