// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): not Unity's code, only the members that the game's scripts, the start and the
// tests call, doing what the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        internal readonly int m_Id = s_NextId++;
        internal bool m_Destroyed;
        public string name;

        // A destroyed object counts as null, as in the engine.
        public static implicit operator bool(Object obj) => !(obj is null) && !obj.m_Destroyed;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => m_Id;

        /// <summary>
        /// Clones a GameObject with its children, components and their field values. A missing
        /// original throws, as in the engine.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var clone = Engine.Clone(original, parent);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Wake(clone);
            return clone;
        }

        /// <summary>Done at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.s_Doomed.Add(obj);

        public static Object FindObjectOfType(Type type) => Engine.Active<Component>().FirstOrDefault(type.IsInstanceOfType);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_Components.Add(transform);
            Engine.s_Scene.Add(this);
        }

        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            if (activeInHierarchy) Engine.Enable(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.gameObject = this;
            m_Components.Add(component);
            Engine.Wake(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in m_Components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        public static GameObject Find(string name) => Engine.s_Scene.Find(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        internal bool m_Started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs to the first yield now; resumes after Update.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.s_Routines.RemoveAll(r => r.m_Routine == routine);
    }

    /// <summary>A parent adds its position; rotation is kept, not applied.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.m_Children.Remove(this);
            parent = newParent;
            newParent?.m_Children.Add(this);
            position = world;
        }

        public Transform Find(string name) => m_Children.Find(child => child.gameObject.name == name);
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public Vector3 TransformPoint(Vector3 point) => position + new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);

        public Vector3 right => Vector3.right;
        public Vector3 up => Vector3.up;
        public Vector3 forward => Vector3.forward;
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForFixedUpdate
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
