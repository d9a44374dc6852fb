// The engine stand-in: Engine.Reset stands for a new run of the program, and a new run loads the game's code
// afresh, so the game's static fields (singleton flags, "already initialised" switches, timers, caches) start
// again from their first values. The first Reset runs the static initialisers of the game's assembly
// (Assembly-CSharp) and records the values of its static fields; every later Reset puts them back (readonly
// ones are left alone). A collection that was empty at first starts again as a new empty one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    static class GameStatics
    {
        const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static List<(FieldInfo field, object value)> s_Recorded;

        internal static void Restart()
        {
            if (s_Recorded == null) { Record(); return; }
            foreach (var (field, value) in s_Recorded) field.SetValue(null, Fresh(value));
        }

        static object Fresh(object value)
        {
            if (value is ICollection collection && collection.Count == 0 && !(value is Array))
            {
                try { return Activator.CreateInstance(value.GetType()); }
                catch (MissingMethodException) { }
            }
            return value;
        }

        static void Record()
        {
            Assembly game;
            try { game = Assembly.Load("Assembly-CSharp"); }
            catch (Exception) { return; }
            Type[] types;
            try { types = game.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            s_Recorded = new List<(FieldInfo, object)>();
            foreach (var type in types)
            {
                if (type.ContainsGenericParameters) continue;
                try { RuntimeHelpers.RunClassConstructor(type.TypeHandle); }
                catch (Exception) { continue; }
                foreach (var f in type.GetFields(Statics))
                    if (!f.IsLiteral && !f.IsInitOnly) s_Recorded.Add((f, f.GetValue(null)));
            }
        }
    }
}
