using System.Text;

using RevitCommon;

namespace Detection
{
	#region DetectError

	/// <summary>
	/// 冲突错误。
	/// </summary>
	public class DetectError
	{
		#region Fields

		/// <summary>
		/// 构件1。
		/// </summary>
		private ElemWrap elem1;

		/// <summary>
		/// 构件2。
		/// </summary>
		private ElemWrap elem2;

		/// <summary>
		/// 规则记录。
		/// </summary>
		private IRuleRecord ruleRecord;

		/// <summary>
		/// 异常信息。
		/// </summary>
		private string message;

		#endregion

		#region Properties

		/// <summary>
		/// 构件1。
		/// </summary>
		public ElemWrap Elem1
		{
			get { return elem1; }
			set { elem1 = value; }
		}

		/// <summary>
		/// 构件2。
		/// </summary>
		public ElemWrap Elem2
		{
			get { return elem2; }
			set { elem2 = value; }
		}

		/// <summary>
		/// 规则记录。
		/// </summary>
		public IRuleRecord RuleRecord
		{
			get { return ruleRecord; }
			set { ruleRecord = value; }
		}

		/// <summary>
		/// 异常信息。
		/// </summary>
		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// 转换为字符串表示。
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// RuleRecord, its two kinds, Elem1 and Elem2 must all be set before this is called; a
			// missing one throws a null reference exception.
			var sb = new StringBuilder();
			sb.Append(string.Format(
				"规则条目：{0}, Kind1：{1}，Kind2：{2}；", RuleRecord.UniqueId,
				RuleRecord.Kind1.Name, RuleRecord.Kind2.Name));
			// The element ids are shown with the message so the error can be traced back to the
			// pair of elements and the rule entry.
			sb.Append(string.Format("Id1：{0}，Id2：{1}，异常信息：{2}",
			                        Elem1.IdValue, Elem2.IdValue, Message));
			return sb.ToString();
		}

		#endregion
	}

	#endregion
}
