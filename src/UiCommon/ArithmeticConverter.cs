/*
 * Applies one fixed arithmetic step, chosen by Operator and Operand, to a bound number, and undoes
 * that step on the way back. Both directions first turn the incoming value into a double using the
 * binding's culture, with null treated as 0, and then branch on Operator. An operator that matches
 * none of the four branches passes the number through unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    [ValueConversion( typeof( float ), typeof( double ) )]
    [ValueConversion( typeof( decimal ), typeof( double ) )]
    [ValueConversion( typeof( int ), typeof( double ) )]
    [ValueConversion( typeof( double ), typeof( double ) )]
    public class ArithmeticConverter : ConverterBase
    {
        public ArithmeticConverter()
        {
        }

        /// <summary>
        /// Lets XAML supply both settings by position; the ConstructorArgument attributes below tie
        /// each property to its parameter name for serialization.
        /// </summary>
        public ArithmeticConverter( ArithmeticOperator @operator, double operand )
        {
            this.Operator = @operator;
            this.Operand = operand;
        }

        [ConstructorArgument( "@operator" )]
        public ArithmeticOperator Operator { get; set; }

        [ConstructorArgument( "operand" )]
        public double Operand { get; set; }

        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var leftOperand = 0d;

            if( value != null )
            {
                // Culture matters for strings: "1,5" under a culture whose decimal separator is a
                // comma becomes 1.5.
                leftOperand = System.Convert.ToDouble( value, culture );
            }

            if( this.Operator == ArithmeticOperator.Addition )
            {
                return leftOperand + this.Operand;
            }
            if( this.Operator == ArithmeticOperator.Subtraction )
            {
                return leftOperand - this.Operand;
            }
            if( this.Operator == ArithmeticOperator.Multiplication )
            {
                return leftOperand * this.Operand;
            }
            if( this.Operator == ArithmeticOperator.Division )
            {
                // Double division never throws: an Operand of 0 gives Infinity, or NaN when the
                // value is also 0.
                return leftOperand / this.Operand;
            }

            return leftOperand;
        }

        public override object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var leftOperand = 0d;

            if( value != null )
            {
                leftOperand = System.Convert.ToDouble( value, culture );
            }

            // reverse Addition/Subtraction
            if( this.Operator == ArithmeticOperator.Addition )
            {
                // Each branch applies the inverse operation, so with Addition and an Operand of 10
                // a displayed 25 goes back as 15.
                return leftOperand - this.Operand;
            }
            if( this.Operator == ArithmeticOperator.Subtraction )
            {
                return leftOperand + this.Operand;
            }
            // reverse Multiplication/Division
            if( this.Operator == ArithmeticOperator.Multiplication )
            {
                return leftOperand / this.Operand;
            }
            if( this.Operator == ArithmeticOperator.Division )
            {
                return leftOperand * this.Operand;
            }

            return leftOperand;
        }
    }
}
