// Replacement for the publisher SDK's object pool of popups: keeps which popup prefabs are pooled and how many;
// the modality manager creates a popup afresh at each opening.
using System.Collections.Generic;

namespace TabTale
{
    public class ObjectPool
    {
        private readonly Dictionary<string, int> pooled = new Dictionary<string, int>();

        public void AddToPool(string path, int count)
        {
            pooled[path] = count;
        }

        public bool IsInPool(string path)
        {
            return pooled.ContainsKey(path);
        }

        public void RemoveFromPool(string path)
        {
            pooled.Remove(path);
        }
    }
}
