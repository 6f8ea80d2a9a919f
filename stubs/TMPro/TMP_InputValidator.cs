// Stand-in for TMPro.TMP_InputValidator (TextMesh Pro): the base of custom input validators.
namespace TMPro
{
    public abstract class TMP_InputValidator : UnityEngine.ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
