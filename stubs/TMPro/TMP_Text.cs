// Stand-in for TextMesh Pro's text component: what the screen would show is printed, one line each
// time the text of a showing object changes.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        private string _text = "";

        public string text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value;
                if (gameObject.activeInHierarchy) Debug.Log($"[text] {name}: {value?.Replace("\n", " / ")}");
            }
        }
    }
}
