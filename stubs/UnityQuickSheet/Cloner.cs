// Stand-in for UnityQuickSheet's Cloner: a deep copy of a serializable object graph, handed on to
// the NuGet package DeepCloner.
using Force.DeepCloner;

namespace UnityQuickSheet
{
    public static class Cloner
    {
        public static T DeepCopy<T>(T obj)
        {
            return obj.DeepClone();
        }
    }
}
