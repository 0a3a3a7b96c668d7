/*
 * Generic base that gives each subclass T one shared static instance; static fields are separate
 * for each closed generic type, so every T has its own. Instance returns the cached object, or
 * else one found in the scene, or else creates a new GameObject with T attached. Awake registers
 * the first component and destroys later duplicates. getInstance looks up without creating, and
 * HasInstance only reports whether the cache is set.
 */
using TelleLio.MainGameManager;
using UnityEngine;

namespace TelleLio.SELRANEXSingleton
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        /**********************************************************************************
        * プライベート変数
        **********************************************************************************/
        private static T instance;

        /**********************************************************************************
        * プロパティ
        **********************************************************************************/
        public static T Instance
        {
            get
            {
                // Unity's == treats destroyed objects as null, so a destroyed instance is replaced
                // on the next access.
                if (instance == null)
                {
                    var type = typeof(T);
                    instance = (T)FindObjectOfType(type);
                    if (instance == null)
                    {
                        // The new GameObject is named after the type, for example "SceneManager".
                        // AddComponent runs Awake right away, where CheckInstance finds the cache
                        // empty and stores the same component this line then assigns.
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        /**********************************************************************************
        * Unityのメソッド
        **********************************************************************************/
        protected virtual void Awake()
        {
            // Awake時にインスタンスチェックを行う
            this.CheckInstance();
        }

        /**********************************************************************************
        * プロテクト関数
        **********************************************************************************/
        protected bool CheckInstance()
        {
            //staticinstanceがnullの場合は代入
            if (instance == null)
            {
                instance = this as T;
                return true;
            }
            else if (Instance == this)
            {
                // The component already cached is left alone, which also covers an earlier
                // Instance lookup that found this one.
                return true;
            }
            //重複した場合破壊
            Destroy(this);
            // Only the duplicate component is destroyed, not its GameObject, so other components
            // on that object keep running.
            return false;
        }


         /// <summary>
         /// Unlike Instance, this never creates an object and returns null when no T is in the
         /// scene; if (instance) uses Unity's bool conversion, which is false for destroyed
         /// objects.
         /// </summary>
         public static T getInstance
        {
            get
            {
                if (instance)
                {
                    return instance;
                }
                else
                {
                    System.Type type = typeof(T);
                    instance = (T)FindObjectOfType(type);
                    return instance;
                }
            }
        }

        /// <summary>
        /// 子クラスがシングルトンのインスタンスを生成しているか
        /// </summary>
        public static bool HasInstance
        {
            get
            {
                // No scene search is done, so this stays false until something has set the cache
                // and turns false again once the instance is destroyed.
                return instance != null;
            }
        }

    }



}
