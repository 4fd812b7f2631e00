/*
 * Applies a fixed input mask to an EditText by listening for text changes and rewriting the whole
 * text after each one. The rewrite triggers another change callback. A flag catches that callback,
 * which then only records the text as it was last written.
 */
using System;
using System.Linq;
using Android.Text;
using Android.Widget;

namespace MapCheck.Droid.Framework.Helpers
{
    /// <summary>
    /// Formats text while it is typed. Each '#' in the mask takes the next character typed; every
    /// other mask character is inserted literally.
    /// </summary>
    public class TextMask: Java.Lang.Object, ITextWatcher, INoCopySpan
    {
        private readonly EditText _editText;
        private readonly string _mask;
        /// <summary>
        /// Set just before the EditText is written and cleared by the callback that this write
        /// causes.
        /// </summary>
        private bool _isUpdating;
        private string _old = "";

        public TextMask(EditText editText, string mask)
        {
            _editText = editText;
            _mask = mask;
        }


        public void AfterTextChanged(IEditable s) 
        {
            
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
          
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            string text = s.ToString();
            string str = "";

            if (_isUpdating)
            {
                _old = text;
                _isUpdating = false;
                return;
            }

            int index = 0;
            // Literals the mask put into the text before are not input: only what stands at '#'
            // places, or past the text as it was, is read.
            var input = new string(text.Where((c, i) => i >= _old.Length || i >= _mask.Length || _mask[i] == '#').ToArray());

            // Worked example with mask "##-##": after "12-" has been written, typing 3 gives the
            // text "12-3". The '-' at position 2 lies inside the old text at a literal place, so
            // input is "123". The loop then builds "1", "12", "12-" and "12-3", and stops at the
            // next '#' because input has no fourth character.
            foreach (char m in _mask.ToCharArray())
            {
                if (m != '#' && text.Length > _old.Length)
                {
                    str += m.ToString();
                    continue;
                }
                else if (m != '#' && text.Length < _old.Length)
                {
                    str += m.ToString();
                    continue;
                }
                else if (m != '#' && text.Length == _old.Length)
                {
                    // When the length is unchanged, each literal shortens text by one character,
                    // so later literals fall into the shorter-text branch above.
                    if (text.Length > 0)
                    {
                        text = text.Substring(0, text.Length - 1);
                        str += m.ToString();
                    }
                    continue;
                }

                try
                {
                    if (input.Length > 0)
                    {
                        str += input[index].ToString();
                    }
                }
                catch
                {
                    break;
                }
                index++;
            }
            SetText(str);
        }

        private void SetText(string text)
        {
            _isUpdating = true;
            _editText.Text = text;
            _editText.SetSelection(text.Length);
        }
    }

}
