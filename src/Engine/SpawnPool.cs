using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A pool of instances of m_Prefabs under this object, registered in PoolManager.Pools by name.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public Transform[] m_Prefabs;

        private Dictionary<Transform, string> m_PrefabOf = new Dictionary<Transform, string>();
        private List<Transform> m_Despawned = new List<Transform>();

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = name;
            }
            PoolManager.Pools[poolName] = this;
        }

        /// <summary>Reuses a despawned instance of the prefab, or makes a new one; it comes back active.</summary>
        public Transform Spawn(string prefabName)
        {
            m_Despawned.RemoveAll(t => t == null);
            foreach (Transform item in m_Despawned)
            {
                if (m_PrefabOf[item] == prefabName)
                {
                    m_Despawned.Remove(item);
                    item.gameObject.SetActive(true);
                    return item;
                }
            }
            foreach (Transform prefab in m_Prefabs)
            {
                if (prefab.name == prefabName)
                {
                    Transform inst = InstanceHandler.InstantiatePrefab(prefab.gameObject, Vector3.zero, Quaternion.identity).transform;
                    inst.SetParent(transform, false);
                    inst.gameObject.SetActive(true);
                    m_PrefabOf[inst] = prefabName;
                    return inst;
                }
            }
            return null;
        }

        /// <summary>Deactivates the instance and keeps it for the next Spawn.</summary>
        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
            if (m_PrefabOf.ContainsKey(instance) && !m_Despawned.Contains(instance))
            {
                m_Despawned.Add(instance);
            }
        }
    }
}
