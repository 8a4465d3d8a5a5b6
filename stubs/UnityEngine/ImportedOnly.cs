// Stand-in for namespaces that the game's scripts import and do not use: Unity's event system
// and Unity Ads.
namespace UnityEngine.EventSystems { }
namespace UnityEngine.Advertisements { }
