using UnityEngine;

namespace Zalnovan
{
    // Starts the game once the first scene has loaded, whichever scene Play opens.
    public static class Bootstrap
    {
        [RuntimeInitializeOnLoadMethod]
        static void Start() { new GameObject("Zalnovan").AddComponent<HorseGame>(); }
    }
}
