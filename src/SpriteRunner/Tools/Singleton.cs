/*
 * Gives subclasses a static Instance of T that is found on first use and then cached. When nothing
 * is cached, or the cached object has been destroyed, it searches every object tagged Singletons
 * and its children, inactive ones included. The first T found is stored, and if none exists the
 * getter returns null and searches again on the next call.
 */
using UnityEngine;
namespace SpriteRunner.Tools
{
    public abstract class Singleton<T> : MonoBehaviour where T : Component
    {
        private static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject[] singletons = GameObject.FindGameObjectsWithTag("Singletons");
                    for (int i = 0; i < singletons.Length; i++)
                    {
                        Component[] componentsInChildren = singletons[i].GetComponentsInChildren(typeof(T), true);
                        if (componentsInChildren.Length > 0)
                        {
                            instance = (T)componentsInChildren[0];
                            break;
                        }
                    }
                }
                return instance;
            }
        }
    }
}
