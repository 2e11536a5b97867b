/*
 * Exception for a requested net height that is not above the current one. Its message formats both
 * values through UnitFtToMm with three decimals. The constructor rejects the opposite case itself:
 * if target exceeds current, it throws InvalidOperationException instead of building the
 * exception. Message and ToString both read the public MsgBuilder, so anything appended to that
 * builder later also changes the reported message.
 */
using System;
using System.Text;
using Autodesk.Revit.DB;

using Common;
using Extension = RevitCommon.DoubleExtensions;

namespace MepConnection
{
    public sealed class InvalidNetHeightException : Exception
    {
        public double Current { get; private set; }
        public double Target { get; private set; }
        public StringBuilder MsgBuilder { get; private set; }

        public InvalidNetHeightException(double current, double target)
        {
            this.MsgBuilder = new StringBuilder();
            if (target.GreaterThan(current))
            {
                var builder = new StringBuilder();
                builder.AppendLine($"{nameof(InvalidNetHeightException)}:");
                builder.AppendLine($"\tIn order to instantiate {nameof(InvalidNetHeightException)},");
                builder.Append($"\tTarget({target}) cannot be greater than Current ({current}).");
                throw new InvalidOperationException(builder.ToString());
            }
            this.Current = current;
            this.Target = target;
            this.MsgBuilder.AppendLine($"设置的净高度 ({Extension.UnitFtToMm(Target).ToString("F3")}) 小于等于当前净高度 ({Extension.UnitFtToMm(Current).ToString("F3")}).");
        }

        public override string Message => MsgBuilder.ToString();
        public override string ToString()
        {
            return MsgBuilder.ToString();
        }
    }
}
