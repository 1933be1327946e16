/*
 * Accumulates a multi-line text report and republishes the whole text through Result after every
 * change, so bound views refresh. Each Append overload writes exactly one line ending in a
 * newline. The line can come from plain strings, from language keys resolved through LanLoader, or
 * from a formatted language key. Clear empties both the buffer and Result.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using System.Linq;
using System.Text;

namespace PatrolClient.ViewModel
{
    class InfoViewModel : BindableBase
    {
        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        private string result;
        public string Result
        {
            get { return result; }
            set { SetProperty(ref result, value); }
        }

        private StringBuilder ResultBuilder { get; set; }

        public InfoViewModel(string title=null)
        {
            // A null title falls back to the localized default, while an empty string is kept as
            // given.
            if (title == null)
            {
                title = LanLoader.Load(LanKey.InfoViewDefaultTitle);
            }
            Title = title;
            Result = "";
            ResultBuilder = new StringBuilder();
        }

        public void Clear()
        {
            ResultBuilder.Clear();
            Result = "";
        }

        public void Append(string str)
        {
            // A single string argument binds to this overload rather than the params one; both
            // produce the same text.
            ResultBuilder.Append(str).Append("\n");
            Result = ResultBuilder.ToString();
        }
        public void Append(params string[] strs)
        {
            // Pieces are joined with no separator: Append("a", "b") adds "ab\n".
            foreach (var str in strs)
            {
                ResultBuilder.Append(str);
            }
            ResultBuilder.Append("\n");
            Result = ResultBuilder.ToString();
        }
        public void Append(params LanKey[] Lan)
        {
            foreach (var key in Lan)
            {
                ResultBuilder.Append(LanLoader.Load(key));
            }
            ResultBuilder.Append("\n");
            Result = ResultBuilder.ToString();
        }
        public void Append(LanKey Lan,params object[] param)
        {
            ResultBuilder.Append(LanLoader.Load(Lan,param)).Append("\n");
            Result = ResultBuilder.ToString();
        }
    }
}
