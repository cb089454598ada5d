/*
 * Lazily supplies one shared MonoManager: on first access it reuses one found in the scene
 * (Windows editor only) or creates a new persistent GameObject carrying it.
 */
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Mono单例管理器类
    /// </summary>
    public class MonoManager : MonoBehaviour
    {
        /// <summary>
		/// 单例
		/// </summary>
        private static MonoManager m_instance;
        /// <summary>
        /// mono管理类脚本初始化提供访问属性
        /// </summary>
        public static MonoManager Instance
        {
            get
            {
                // Unity's overloaded == also treats a destroyed component as null, so a destroyed
                // instance gets replaced.
                if (m_instance == null)
                {
                    if (Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        m_instance = FindObjectOfType<MonoManager>();
                    }

					// On other platforms a MonoManager already placed in the scene is not looked
					// up, so a new one is created here.
					if (m_instance == null)
						{
							GameObject go = new GameObject ();
                            m_instance = go.AddComponent<MonoManager>();
                            go.name = "MonoManager";
							// Keeping the object across scene loads keeps the cached reference
							// valid.
							DontDestroyOnLoad (go);
						}
                }
                return m_instance;
            }
        }

        private void Awake()
        {
           
        }

        private void Start()
        {
          
            
        }
    }
}
