// Stand-in for the Unity engine (UnityEngine): only the members that src/ and host/ call.
// No renderer and no physics: forces are summed, not integrated; the host runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
}

public class GameObject : Object
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static List<GameObject> scene = new List<GameObject>();
    public List<Component> components = new List<Component>();
    public Transform transform;
    public bool activeSelf = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        scene.Add(this);
    }

    public static GameObject Find(string name) => scene.Find(g => g.activeSelf && g.name == name);

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        // As Unity's serializer does, a null field of a [Serializable] class gets a new instance.
        foreach (FieldInfo field in typeof(T).GetFields(Members))
        {
            if (field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.GetConstructor(Type.EmptyTypes) != null && field.GetValue(component) == null)
            {
                field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
        }
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() =>
        components.OfType<T>().Concat(scene.Where(g => g.transform.parent == transform).SelectMany(g => g.GetComponentsInChildren<T>())).ToArray();

    public void SendMessage(string methodName, object value = null)
    {
        foreach (Component component in components.ToArray())
        {
            Call(component, methodName, value);
        }
    }

    public static void Call(object target, string methodName, object value = null)
    {
        MethodInfo method = target.GetType().GetMethod(methodName, Members);
        // A component without the method is skipped silently here, while Unity's SendMessage by
        // default logs an error when no receiver has the method.
        method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class MonoBehaviour : Component
{
    // Put off by Invoke; the host's frames run them when due.
    public static List<(float time, MonoBehaviour target, string methodName)> invoked = new List<(float, MonoBehaviour, string)>();

    public void Invoke(string methodName, float time) => invoked.Add((Time.time + time, this, methodName));
}

public class Transform : Component
{
    public Transform parent;
    public Vector3 localPosition;
    public Quaternion rotation = new Quaternion(0, 0, 0, 1);

    /// <summary>
    /// World position here is only the sum of local offsets; Unity also applies the parents'
    /// rotation and scale.
    /// </summary>
    public Vector3 position { get => localPosition + (parent?.position ?? default); set => localPosition = value - (parent?.position ?? default); }
    public Vector3 localEulerAngles { set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
}

public class Rigidbody : Component
{
    public bool useGravity = true;
    public Vector3 force, torque;
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

    public void AddRelativeForce(Vector3 relativeForce) => force += rotation * relativeForce;
    public void AddTorque(Vector3 worldTorque) => torque += worldTorque;
}

public class Collider : Component
{
}

public class MeshRenderer : Component
{
    public Material material;
}

public class Material : Object
{
}

public class Camera : Component
{
    public static Camera main;
    /// <summary>
    /// Camera.main is simply the last Camera constructed here, even if its object is inactive;
    /// Unity returns an enabled camera tagged MainCamera.
    /// </summary>
    public Camera() => main = this;
}

public class SerializeField : Attribute
{
}

public record struct Color(float r, float g, float b, float a = 1);

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public record struct Quaternion(float x, float y, float z, float w)
{
    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        float half = angle * MathF.PI / 360, sin = MathF.Sin(half);
        return new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, MathF.Cos(half));
    }

    // As in Unity: about z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, Vector3.up) * AngleAxis(-x, Vector3.left) * AngleAxis(z, Vector3.forward);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
        return new Vector3(r.x, r.y, r.z);
    }
}

public enum KeyCode
{
    Escape
}

public static class Input
{
    public static Dictionary<string, float> axes = new Dictionary<string, float>();
    public static List<KeyCode> keysDown = new List<KeyCode>();
    public static float GetAxis(string axisName) => axes[axisName];
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

public static class Time
{
    public static float deltaTime = 0.02f;
    public static float time;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static event Action quitting;
    public static void Quit() => quitting?.Invoke();
}
