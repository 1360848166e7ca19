// Stand-in for UnityEngine.TextAsset: a text file asset.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
    }
}
