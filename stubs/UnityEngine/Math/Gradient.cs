// Engine stand-in: UnityEngine.Gradient (the game only declares fields of this type; no keys are kept).
using System;

namespace UnityEngine
{
    [Serializable]
    public partial class Gradient
    {
    }
}
