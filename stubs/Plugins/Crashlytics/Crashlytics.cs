// Stand-in for Fabric Crashlytics: there is no crash reporter; Crash() (the console's "crash" test
// command) logs and throws, as a forced crash would end the program.
using System;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Crash()
        {
            Debug.LogError("Crashlytics stand-in: test crash");
            throw new InvalidOperationException("Crashlytics test crash");
        }
    }
}
