// Stand-in for Unity's UI text and UnityEvent: only the members that src/ and host/ call.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        System.Action<T> calls;

        public void AddListener(System.Action<T> call)
        {
            calls += call;
        }

        public void Invoke(T value)
        {
            calls?.Invoke(value);
        }
    }
}
