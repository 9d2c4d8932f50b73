/*
 * Scale families and CAS display languages, with fixed numeric values.
 */
using System.Runtime.CompilerServices;

namespace Escales
{
    public enum ScaleType
    {
        ShtrixM = 0,
        Cas = 1,
    }

    public enum CasLanguage
    {
        English = 0,
        Russian = 1,
    }
}
