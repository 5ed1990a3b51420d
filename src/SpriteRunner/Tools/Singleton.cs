using UnityEngine;
namespace SpriteRunner.Tools
{
    /// <summary>
    /// Finds the first T on, or under, any object tagged "Singletons", including inactive children,
    /// and caches it.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Component
    {
        private static T instance;
        public static T Instance
        {
            get
            {
                // Unity's null check is also true for a destroyed instance, so a new search runs.
                // Finding nothing returns null and searches again on the next access.
                if (Singleton<T>.instance == null)
                {
                    GameObject[] array = GameObject.FindGameObjectsWithTag("Singletons");
                    GameObject[] array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        GameObject gameObject = array2[i];
                        Component[] componentsInChildren = gameObject.GetComponentsInChildren(typeof(T), true);
                        if (componentsInChildren.Length > 0)
                        {
                            Singleton<T>.instance = (T)((object)componentsInChildren[0]);
                            break;
                        }
                    }
                }
                return Singleton<T>.instance;
            }
        }
    }
}
