/*
 * Converts progress bar settings to a single text of Name:value pairs joined by a separator and
 * parses such text back. Every value travels as text, formatted and parsed with the current
 * culture. Parsing starts from the defaults, so pairs that are missing keep their defaults, and an
 * unknown name or an item without ':' throws.
 */
using System;
using System.Text;

namespace Shared.Progress
{
    /// <summary>
    /// 进度条的基本信息
    /// </summary>
    public class ProgressInfo
    {
        public string Title { get; set; }
        public bool IsIndeterminate { get; set; } = false;
        public bool Cancelable { get; set; } = true;
        public double Minimum { get; set; } = 0;
        public double Maximum { get; set; } = 100;
        public double Value { get; set; } = 0;

        /// <summary>
        /// 将进度条数据转换为传输字符串
        /// </summary>
        /// <param name="seperator">数据分隔符</param>
        /// <returns></returns>
        public string ToTransferString(string seperator = "#")
        {
            StringBuilder stringBuilder = new StringBuilder();
            // A null Title writes "Title:", so the defaults give
            // "Title:#IsIndeterminate:False#Cancelable:True#Minimum:0#Maximum:100#Value:0".
            stringBuilder.Append("Title:" + Title);
            stringBuilder.Append(seperator);
            stringBuilder.Append($"IsIndeterminate:{IsIndeterminate}");
            stringBuilder.Append(seperator);
            stringBuilder.Append($"Cancelable:{Cancelable}");
            stringBuilder.Append(seperator);
            // Numbers use the current culture's format, e.g. 37.5 may become "37,5", and
            // FromTransferString parses it the same way, so both ends need the same culture.
            stringBuilder.Append($"Minimum:{Minimum}");
            stringBuilder.Append(seperator);
            stringBuilder.Append($"Maximum:{Maximum}");
            stringBuilder.Append(seperator);
            stringBuilder.Append($"Value:{Value}");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// 将进度条数据转换为传输字符串
        /// </summary>
        /// <param name="progressInfo"></param>
        /// <returns></returns>
        public static string ToTransferString(ProgressInfo progressInfo)
        {
            if (progressInfo == null) { throw new ArgumentNullException(nameof(progressInfo)); }

            // Always uses the default "#" separator.
            return progressInfo.ToTransferString();
        }

        /// <summary>
        /// 从传输字符串生成 <see cref="ProgressInfo"/>
        /// </summary>
        /// <param name="transferString"></param>
        /// <param name="seperator"></param>
        /// <returns></returns>
        public static ProgressInfo FromTransferString(string transferString, string seperator = "#")
        {
            if (string.IsNullOrEmpty(transferString)) { throw new ArgumentException("传输字符串不能为 null 或空值。"); }
            if (string.IsNullOrEmpty(seperator)) { throw new ArgumentException("传输字符串分隔符不能为 null 或空值。"); }

            ProgressInfo progressInfo = new ProgressInfo();
            // Empty segments such as one after a trailing separator are dropped rather than
            // rejected.
            string[] datas = transferString.Split(new string[] { seperator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in datas)
            {
                // Splitting at the first ':' only keeps later colons in the value: "Title:a:b"
                // gives the name "Title" and the value "a:b".
                string[] kvs = item.Split(new char[] { ':' }, 2, StringSplitOptions.None);
                if (kvs.Length != 2)
                {
                    throw new ArgumentException("传输字符串格式错误。", item);
                }
                string name = kvs[0];
                string value = kvs[1];
                // Names are case-sensitive, and a key that appears twice takes its last value.
                switch (name)
                {
                    case "Title":
                        progressInfo.Title = value;
                        break;
                    case "IsIndeterminate":
                        // bool.Parse accepts "True" or "False" in any case and throws
                        // FormatException otherwise.
                        progressInfo.IsIndeterminate = bool.Parse(value);
                        break;
                    case "Cancelable":
                        progressInfo.Cancelable = bool.Parse(value);
                        break;
                    case "Minimum":
                        // Minimum, Maximum and Value are parsed on their own, with no check that
                        // Value lies between them.
                        progressInfo.Minimum = double.Parse(value);
                        break;
                    case "Maximum":
                        progressInfo.Maximum = double.Parse(value);
                        break;
                    case "Value":
                        progressInfo.Value = double.Parse(value);
                        break;
                    default:
                        throw new ArgumentException("传输字符串数据解析错误。", item);
                }
            }

            return progressInfo;
        }
    }
}
