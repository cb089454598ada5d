using System.Collections.Generic;

namespace Engine
{
    /// <summary>The pools by name.</summary>
    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
    }
}
