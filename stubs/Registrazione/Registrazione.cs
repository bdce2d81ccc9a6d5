// Stand-in for the maker's registration service, which can't be had here: it finds no
// registration for any type, says so through Trace, and grants nothing.
using System;
using System.Diagnostics;

namespace MideVan
{
    internal static class Registrazione
    {
        internal static bool Verifica(string controllo, Type t)
        {
            Trace.WriteLine(string.Format("{0}: no registration found for {1}; the type is not registered.", controllo, t == null ? "(null)" : t.FullName));
            return false;
        }
    }

    /// <summary>
    /// Registration check run when a scene is built.
    /// </summary>
    public static class AsmControl
    {
        public static bool AsmStatusCheck(Type t, object istanza, bool avviso)
        {
            return Registrazione.Verifica("AsmControl", t);
        }
    }

    /// <summary>
    /// Registration check run at design time.
    /// </summary>
    public static class FlightControl
    {
        public static bool LaunchStatusCheck(Type t, object istanza, bool avviso)
        {
            return Registrazione.Verifica("FlightControl", t);
        }
    }
}
