// Stand-in for DranoRia.Util.SerializableDictionary: a Dictionary that Unity can keep in a scene;
// here it is the plain Dictionary. Written from the game's calls only.
using System;
using System.Collections.Generic;

namespace DranoRia.Util
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
