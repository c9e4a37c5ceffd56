// Stand-in for TextMesh Pro's text component: what the screen would show is printed, one line each
// time a showing text changes or a text is set again after it was hidden.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        private string _text = "";
        private bool _shown;

        public string text
        {
            get { return _text; }
            set
            {
                if (_text == value && _shown) return;
                _text = value;
                if (!gameObject.activeInHierarchy) return;
                _shown = true;
                Debug.Log($"[text] {name}: {value?.Replace("\n", " / ")}");
            }
        }

        private void OnDisable()
        {
            _shown = false;
        }
    }
}
