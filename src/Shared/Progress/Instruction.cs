namespace Shared.Progress
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;

    using Common;

    /// <summary>
    /// Represents an instruction.
    /// </summary>
    public class Instruction
    {
        /// <summary>
        /// Shared instructions with no parameter. Their transfer strings are just "Cancel" and
        /// "Quit".
        /// </summary>
        public static readonly Instruction CancelInstruction;
        public static readonly Instruction QuitInstruction;
        #region Fields

        /// <summary>
        /// Backs <see cref="Instruction.Name" />.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Backs <see cref="Instruction.Parameter" />.
        /// </summary>
        private readonly string parameter;

        #endregion

        #region Static Methods

        /// <summary>
        /// Gets a <see cref="Instruction.Name" /> equal to "Initialize",
        /// and a <see cref="Instruction.Parameter" /> equal to <paramref name="progressInfo" />
        /// transfer string.
        /// </summary>
        /// <param name="progressInfo">The progress information.</param>
        /// <returns>The initialize instruction.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Instruction GetInitializeInstruction(ProgressInfo progressInfo)
        {
            // Parts inside the parameter are joined with a single "#", while name and parameter
            // are joined with "##". FromTransferString splits only at the first "##", so any '#'
            // inside the parameter is kept.
            var parameter = progressInfo.ToTransferString("#");

            return new Instruction("Initialize", parameter);
        }

        /// <summary>
        /// Gets a <see cref="Instruction.Name" /> equal to "SetRange",
        /// and a <see cref="Instruction.Parameter" /> equal to <paramref name="minimum" /> plus "#" plus <paramref name="maximum" />.
        /// </summary>
        /// <param name="minimum">The minimum of the range.</param>
        /// <param name="maximum">The maximum of the range.</param>
        /// <returns>The set range instruction.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Instruction GetSetRangeInstruction(double minimum, double maximum)
        {
            // Formatting uses the current culture. For example, 0 and 100 give "0#100", but a
            // culture with a decimal comma gives "0,5#100". The receiver must parse with the same
            // culture.
            return new Instruction("SetRange", string.Format("{0}#{1}", minimum, maximum));
        }

        /// <summary>
        /// Gets a <see cref="Instruction.Name" /> equal to "SetValue",
        /// and a <see cref="Instruction.Parameter" /> equal to <paramref name="value" />.
        /// </summary>
        /// <param name="value">The progress value.</param>
        /// <returns>The set value instruction.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Instruction GetSetValueInstruction(double value)
        {
            // Also uses the current culture, so 0.5 may be sent as "0,5".
            return new Instruction("SetValue", value.ToString());
        }

        /// <summary>
        /// Gets a <see cref="Instruction.Name" /> equal to "SetTitle",
        /// and a <see cref="Instruction.Parameter" /> equal to <paramref name="title" />.
        /// </summary>
        /// <param name="title">The progress title.</param>
        /// <returns>The set title instruction.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Instruction GetSetTitleInstruction(string title)
        {
            return new Instruction("SetTitle", title);
        }

        #endregion

        static Instruction()
        {
            CancelInstruction = new Instruction("Cancel");
            QuitInstruction = new Instruction("Quit");
        }

        #region Constructors

        /// <summary>
        /// Creates an instance of <see cref="Instruction" /> class.
        /// </summary>
        /// <param name="name">The instruction name.</param>
        /// <param name="parameter">The instruction parameter.</param>
        /// <exception cref="ArgumentException"><paramref name="name" /> is null or empty.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Instruction(string name, string parameter = null)
        {
            // Only the name is required. A null parameter means the instruction carries no
            // parameter at all.
            name.AssertNotNullOrEmpty("name");

            this.name = name;
            this.parameter = parameter;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the instruction name.
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.name; }
        }

        /// <summary>
        /// Gets the instruction parameter.
        /// </summary>
        public string Parameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.parameter; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts current instruction to a transfer string.
        /// </summary>
        /// <param name="seperator">The seperator separating <see cref="Instruction.Name" /> and <see cref="Instruction.Parameter" />.</param>
        /// <returns>The transfer string from current instruction.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToTransferString(string seperator = "##")
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append(this.Name);
            // A null parameter leaves out the separator, so "Cancel" stays "Cancel". An empty
            // parameter writes "SetTitle##", which FromTransferString reads back with a null
            // parameter rather than an empty one.
            if (this.Parameter != null)
            {
                stringBuilder.Append(seperator);
                stringBuilder.Append(this.Parameter);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts the <paramref name="instruction" /> object to a transfer string.
        /// </summary>
        /// <param name="instruction">The instruction object.</param>
        /// <returns>The transfer string from <paramref name="instruction" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="instruction" /> is null.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToTransferString(Instruction instruction)
        {
            if (instruction == null)
            {
                throw new ArgumentNullException("instruction");
            }

            return instruction.ToTransferString("##");
        }

        /// <summary>
        /// Converts transfer string to an new instance of <see cref="Instruction" /> class.
        /// </summary>
        /// <param name="transferString">The transfer string.</param>
        /// <param name="seperator">The separator separating the name of instruction and its parameter.</param>
        /// <returns>The instruction from transfer string.</returns>
        /// <exception cref="ArgumentException"><paramref name="transferString" /> is null or empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="seperator" /> is null or empty.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Instruction FromTransferString(string transferString, string seperator = "##")
        {
            if (string.IsNullOrEmpty(transferString))
            {
                throw new ArgumentException("传输字符串不能为 null 或空值。");
            }

            if (string.IsNullOrEmpty(seperator))
            {
                throw new ArgumentException("传输字符串分隔符不能为 null 或空值。");
            }

            // A count of 2 splits only at the first separator. For example, "SetRange##0#100"
            // gives the name "SetRange" and the parameter "0#100". Empty entries are dropped, so
            // "##abc" yields "abc" as the name, and a string made only of "##" leaves no items, so
            // items[0] throws IndexOutOfRangeException.
            var items = transferString.Split(new[] { seperator }, 2, StringSplitOptions.RemoveEmptyEntries);

            var name = items[0];

            string parameter = null;
            if (items.Length > 1)
            {
                parameter = items[1];
            }

            return new Instruction(name, parameter);
        }

        #endregion
    }
}
