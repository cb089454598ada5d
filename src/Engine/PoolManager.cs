using UnityEngine;

namespace Engine
{
    /// <summary>池管理器</summary>
    static public class PoolManager
    {
        /// <summary>游戏中所有的池列表</summary>
        static public readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>处理和销毁实例的变通方法</summary>
    static public class InstanceHandler
    {
        /// <summary>实例化预设体和隐藏的实现</summary>
        /// <param name="prefab">想要实例化的对象</param>
        /// <param name="pos">实例化的位置</param>
        /// <param name="rot">实例化的方向</param>
        /// <returns>实例化的对象</returns>
        public delegate UnityEngine.GameObject InstantiateDelegate(GameObject prefab, Vector3 pos, Quaternion rot);

        /// <summary>
        /// 实例化GameObject实例。Pools调用这个当需要一个新的实例化。如果你想要
        /// 用一个自定义的方法来替换代码，设置这个和DestroyDelegate
        /// </summary>
        static public InstantiateDelegate InstantiateDelegates;

        /// <summary>销毁一个实例的实现</summary>
        /// <param name="instance">要销毁的实例</param>
        public delegate void DestroyDelegate(GameObject instance);

        /// <summary>池调用这个销毁一个实例。如果你想将代码替换为自定义的方法，设置这个和InstantiateDelegate。</summary>
        static public DestroyDelegate DestroyDelegates;

        /// <summary>实例化一个预设体， 使用InstantiateDelegate by default.</summary>
        /// <param name="prefab">实例化预设体</param>
        /// <param name="pos">实例化位置</param>
        /// <param name="rot">实例化方向</param>
        /// <returns>实例化对象</returns>
        static internal UnityEngine.GameObject InstantiatePrefab(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            // A custom hook fully replaces Unity's Instantiate; pools get whatever it returns,
            // including null, unchecked.
            if (InstantiateDelegates != null)
            {
                return InstantiateDelegates(prefab, pos, rot);
            }
            else
            {
                // Default path clones the prefab at the given position and rotation.
                return UnityEngine.GameObject.Instantiate(prefab, pos, rot);    
            }
            
        }

        /// <summary>
        /// 使用DestroyDelegates默认值销毁实例。
        /// </summary>
        /// <param name="instance">要销毁的实例</param>
        static internal void DestroyInstance(GameObject instance)
        {
            // Set this together with InstantiateDelegates, so objects made by a custom creator are
            // also released by the matching custom path.
            if (DestroyDelegates != null)
            {
                DestroyDelegates(instance);
            }
            else
            {
                // Unity's Destroy is deferred to the end of the frame, so the instance still
                // exists for the rest of this frame.
                UnityEngine.GameObject.Destroy(instance);
            }
        }
    } 
}
