/*
 * Closes the generic SerializableDictionary over int keys and MazeInfo values.
 */
namespace Dalvizo
{
    using System;

    [Serializable]
    public class DictionaryOfIntAndMazeInfo : SerializableDictionary<int, MazeInfo>
    {
    }
}
