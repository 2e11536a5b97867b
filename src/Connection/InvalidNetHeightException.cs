/*
 * Exception for a target net height that does not exceed the current one. It keeps both raw values
 * and builds its text once in the constructor, and Message and ToString both return that text.
 */
using System;
using System.Text;

using Common;
using RevitCommon;

namespace Connection
{
    public sealed class InvalidNetHeightException : Exception
    {
        public double Current { get; private set; }

        public double Target { get; private set; }

        public StringBuilder MsgBuilder { get; private set; }

        public InvalidNetHeightException(double current, double target)
            : base()
        {
            this.MsgBuilder = new StringBuilder();

            // Construction itself enforces target ≤ current, as judged by GreaterThan: otherwise
            // the constructor throws InvalidOperationException instead of producing this
            // exception, so callers must compare the heights first.
            if (target.GreaterThan(current))
            {
                var sb = new StringBuilder();
                sb.AppendLine("InvalidNetHeightException:");
                sb.AppendLine("\tIn order to instantiate InvalidNetHeightException,");
                sb.Append($"\tTarget({target}) cannot be greater than Current ({current}).");
                throw new InvalidOperationException(sb.ToString());
            }

            this.Current = current;
            this.Target = target;
            // Both heights are shown after passing through FtToMm, while Current and Target keep
            // the unconverted values.
            MsgBuilder.AppendLine($"Target net height ({target.FtToMm()}) " +
                    $"is not greater than " +
                    $"current net height ({current.FtToMm()}).");
        }

        public override string ToString()
        {
            return this.MsgBuilder.ToString();
        }

        public override string Message => this.MsgBuilder.ToString();
    }
}
