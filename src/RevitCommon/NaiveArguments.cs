/*
 * Provides argument guards for Revit add-in code in two parts: extension methods on Document,
 * UIDocument, Element, Connector, Curve, XYZ, MEPCurve and Solid (and sequences of them), and a
 * family of exception types named after the conditions those guards cover. All but one extension
 * hand their arguments straight to a static NaiveArgumentHelper method and add no logic, so what
 * happens on null, empty or failing input is decided there. Most exceptions derive from the
 * abstract NaiveException so they can be caught together. Several carry the offending Document in
 * a settable property that is not part of their serialized state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;

namespace RevitCommon
{
    #region NaiveArgumentHelperExtension
    /// <summary>
    /// Each guard is an extension so a check reads as a call on the checked value, e.g.
    /// doc.AssertNotReadOnly(). Arguments go to a NaiveArgumentHelper method of the same or
    /// near-same name, in the same order. Calling an extension on a null receiver does not throw at
    /// the call site, so a null reaches the helper unchanged.
    /// </summary>
    public static class NaiveArgumentHelperExtensions
    {
        /// <summary>
        /// NoInlining keeps each wrapper as its own stack frame instead of letting the JIT fold it
        /// into the caller. DebuggerStepThrough stops the debugger from halting inside it when
        /// stepping.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertNotReadOnly(
            this Document doc)
        {
            NaiveArgumentHelper.AssertNotReadOnly(doc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertNotModifiable(
            this Document doc)
        {
            NaiveArgumentHelper.AssertNotModifiable(doc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertValidUiDocument(
            this UIDocument uiDoc)
        {
            NaiveArgumentHelper.AssertValidUiDocument(uiDoc);
        }

        /// <summary>
        /// e1 is the receiver and e2 an ordinary argument. Both names are handed on unchecked for
        /// the helper's use, in the same order as the elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertSameDocument(
            this Element e1,
            Element e2,
            string varName1,
            string varName2)
        {
            NaiveArgumentHelper.AssertSameDocument(e1, e2, varName1, varName2);
        }

        /// <summary>
        /// A single sequence with no names, unlike the two-element overload above, so all members
        /// are passed on together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertSameDocument(
            this IEnumerable<Element> elems)
        {
            NaiveArgumentHelper.AssertSameDocument(elems);
        }

        /// <summary>
        /// Compares two Document instances rather than elements. It is called as AsserSameDocument
        /// and forwards to the helper method of that same name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AsserSameDocument(
            this Document doc1, Document doc2)
        {
            NaiveArgumentHelper.AsserSameDocument(doc1, doc2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertValidElement(
            this Element elem, string varName)
        {
            NaiveArgumentHelper.AssertValidElement(elem, varName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertValidElements(
            this IEnumerable<Element> elems)
        {
            NaiveArgumentHelper.AssertValidElements(elems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertValidConnector(
            this Connector conn, string varName)
        {
            NaiveArgumentHelper.AssertValidConnector(conn, varName);
        }
        
        /// <summary>
        /// Both names are passed on with the elements, matching the order of e1 and e2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertDifferentElement(
            this Element e1, Element e2, string name1, string name2)
        {
            NaiveArgumentHelper.AssertDifferentElement(e1, e2, name1, name2);
        }

        /// <summary>
        /// Sequence overload of AssertDifferentElement, chosen when the receiver is an
        /// IEnumerable&lt;Element&gt;.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertDifferentElement(
            this IEnumerable<Element> elems)
        {
            NaiveArgumentHelper.AssertDifferentElement(elems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertRegularMep(this Element elem)
        {
            NaiveArgumentHelper.AssertRegularMep(elem);
        }

        /// <summary>
        /// The only guard here with logic of its own: it checks a sequence by repeating the
        /// single-element check, not by one helper call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertRegularMeps(
            this IEnumerable<Element> elems)
        {
            // A null sequence throws NullReferenceException at this foreach, and an empty one
            // passes with nothing checked. Elements are checked in enumeration order, and the
            // first one that throws ends the loop, so later elements go unchecked.
            foreach (var elem in elems)
            {
                // Goes through the single-element extension above, which forwards each element to
                // NaiveArgumentHelper.AssertRegularMep.
                AssertRegularMep(elem);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertBound(
            this Curve curve, string varName)
        {
            NaiveArgumentHelper.AssertBound(curve, varName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertUnbound(
            this Curve curve, string varName)
        {
            NaiveArgumentHelper.AssertUnbound(curve, varName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertNotZeroVector(
            this XYZ v, string varName)
        {
            NaiveArgumentHelper.AssertNotZeroVector(v, varName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertRoundSection(
            this MEPCurve elem, string varName)
        {
            NaiveArgumentHelper.AssertRoundSection(elem, varName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertNotRoundSection(
            this MEPCurve elem, string varName)
        {
            NaiveArgumentHelper.AssertNotRoundSection(elem, varName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertSelfOrthogonal(
            this MEPCurve elem, string varName)
        {
            NaiveArgumentHelper.AssertSelfOrthogonal(elem, varName);
        }

        /// <summary>
        /// Unlike every other guard in this class, it has no DebuggerStepThrough, so the debugger
        /// can stop inside it when stepping.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AssertOrthogonal(
            this MEPCurve e1, MEPCurve e2)
        {
            NaiveArgumentHelper.AssertOrthogonal(e1, e2);
        }

        /// <summary>
        /// Same name as the pair overload, picked for a sequence of MEPCurve. It forwards to the
        /// helper's AssertOrthognal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertOrthogonal(
            this IEnumerable<MEPCurve> elems)
        {
            NaiveArgumentHelper.AssertOrthognal(elems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertCanConnect(
            this Element e1, Element e2, string varName1, string varName2)
        {
            NaiveArgumentHelper.AssertCanConnect(e1, e2, varName1, varName2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertNotConnected(
            this Connector c, string varName)
        {
            NaiveArgumentHelper.AssertNotConnected(c, varName);
        }

        /// <summary>
        /// Callers invoke it as AssertConsitentType. It forwards to the helper's
        /// AssertConsistentType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertConsitentType(
            this IEnumerable<Element> elems)
        {
            NaiveArgumentHelper.AssertConsistentType(elems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertUnpinned(
            this IEnumerable<Element> elems)
        {
            NaiveArgumentHelper.AssertUnpinned(elems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertValidSolid(
            this Solid sld)
        {
            NaiveArgumentHelper.AssertValidSolid(sld);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void AssertAllNotZero(
            this IEnumerable<XYZ> vectors)
        {
            NaiveArgumentHelper.AssertAllNotZero(vectors);
        }
    }
    #endregion

    #region NaiveExceptionBase
    /// <summary>
    /// The four constructors mirror those of Exception. The protected one lets the base rebuild
    /// message and inner exception from serialized data, and derived classes that pass (info,
    /// context) on reuse that.
    /// </summary>
    [Serializable]
    public abstract class NaiveException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NaiveException() : base() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NaiveException(string message) : base(message) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NaiveException(string message, Exception innerException)
            : base(message, innerException) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected NaiveException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }

    #endregion

    /// <summary>
    /// Declares only a message constructor, so every throw must supply its own text.
    /// </summary>
    [Serializable]
    public sealed class NotSameDocumentException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotSameDocumentException(
            string message) : base(message) { }
    }

    /// <summary>
    /// Can carry either a message or the Document concerned, but not both, since no constructor
    /// takes the two together.
    /// </summary>
    [Serializable]
    public sealed class NotCurrentDocumentException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotCurrentDocumentException() : base() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotCurrentDocumentException(string message)
            : base(message) { }

        /// <summary>
        /// Leaves the message at the base default and stores the document. Handlers must read the
        /// Document property, not the message, to learn which document is meant.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotCurrentDocumentException(Document doc)
        {
            this.Document = doc;
        }

        /// <summary>
        /// Message and inner exception come back through the base. Document is not read from info,
        /// so it is null after deserialization.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NotCurrentDocumentException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Public setter, so a handler can change or clear the document after construction.
        /// </summary>
        public Document Document { get; set; }
    }

    [Serializable]
    public sealed class DocumentHasNoGuidException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentHasNoGuidException() : base() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentHasNoGuidException(string message) : base(message) { }

        /// <summary>
        /// As with NotCurrentDocumentException, the message stays at the base default and the
        /// document goes on the property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentHasNoGuidException(Document doc)
        {
            this.Document = doc;
        }

        /// <summary>
        /// Calls the parameterless base constructor rather than passing info and context on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DocumentHasNoGuidException(
            SerializationInfo serializationInfo,
            StreamingContext streamingContext)
            : base() { }

        public Document Document { get; set; }
    }

    /// <summary>
    /// Declares no parameterless constructor: every throw names the read-only document, which is
    /// carried on the Document property as in NotCurrentDocumentException.
    /// </summary>
    [Serializable]
    public sealed class DocReadOnlyException : NaiveException
    {
        /// <summary>
        /// The base is built with no message, so only the Document property identifies the cause.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocReadOnlyException(Document doc)
        {
            this.Document = doc;
        }

        /// <summary>
        /// Not carried through serialization, so it is null after deserialization.
        /// </summary>
        public Document Document { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DocReadOnlyException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// No constructors are declared, so only the implicit parameterless one exists, and any throw
    /// has the base default message. The same holds for the other empty classes below.
    /// </summary>
    [Serializable]
    public sealed class DocModifiableException : NaiveException
    {
    }

    [Serializable]
    public sealed class DuplicatedElementException : NaiveException
    {
    }

    [Serializable]
    public sealed class ZeroVectorException : NaiveException
    {
        /// <summary>
        /// Parameterless and message constructors only, with no inner-exception form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ZeroVectorException() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ZeroVectorException(string message) : base(message) { }
    }

    [Serializable]
    public sealed class InvalidSectionShapeException : NaiveException
    {
    }

    /// <summary>
    /// Derives from GeometryObjectException, not NaiveException, so a catch of NaiveException does
    /// not catch it.
    /// </summary>
    [Serializable]
    public sealed class NotBoundLineException : GeometryObjectException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotBoundLineException() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotBoundLineException(string message) : base(message) { }
    }

    [Serializable]
    public sealed class NotRegularMepException : NaiveException
    {
    }

    [Serializable]
    public sealed class NotUnboundLineException : NaiveException { }

    /// <summary>
    /// The inner-exception constructor takes the inner exception first and the message second, the
    /// reverse of the base, which receives them swapped back as (message, innerException).
    /// </summary>
    [Serializable]
    public sealed class ParallelException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParallelException(string message) : base(message) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParallelException(Exception innerException, string message) : base(message, innerException) { }
    }

    /// <summary>
    /// Its only constructor requires both an inner exception and a message, in the same reversed
    /// order as ParallelException.
    /// </summary>
    [Serializable]
    public sealed class ConcentricException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConcentricException(Exception innerException, string message) : base(message, innerException) { }
    }

    [Serializable]
    public sealed class NotParallelException : NaiveException { }

    /// <summary>
    /// Message-only, while its counterpart NotPerpendicularException has just the implicit
    /// parameterless constructor.
    /// </summary>
    [Serializable]
    public sealed class PerpendicularException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PerpendicularException(string message) : base(message) { }
    }

    [Serializable]
    public sealed class NotPerpendicularException : NaiveException { }

    [Serializable]
    public sealed class NotSelfOrthogonalException : NaiveException { }

    [Serializable]
    public sealed class NotOrthogonalException : NaiveException { }

    [Serializable]
    public sealed class NotCoplanarException : NaiveException { }

    [Serializable]
    public sealed class NotTCoplanarException : NaiveException { }

    [Serializable]
    public sealed class NotLCoplanarException : NaiveException { }

    /// <summary>
    /// Either parameterless or wrapping a caught exception, with no plain-message form.
    /// </summary>
    [Serializable]
    public sealed class CannotModifyConnectorException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CannotModifyConnectorException() { }

        /// <summary>
        /// Copies the message from innerException, so a null innerException throws
        /// NullReferenceException while this exception is being built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CannotModifyConnectorException(Exception innerException) : base(innerException.Message, innerException) { }
    }

    [Serializable]
    public sealed class AlreadyConnectedException : NaiveException { }

    [Serializable]
    public sealed class InconsistentMepTypeException : NaiveException { }

    [Serializable]
    public sealed class ElementPinnedException : NaiveException { }

    [Serializable]
    public sealed class NotHaveElementException : NaiveException { }

    [Serializable]
    public sealed class InvalidUiDocumentException : NaiveException { }

    /// <summary>
    /// Message-only, so the reason the view could not be obtained must be given as text.
    /// </summary>
    [Serializable]
    public sealed class CannotGetUiViewException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CannotGetUiViewException(string message) : base(message) { }
    }

    /// <summary>
    /// Its only constructor wraps an existing exception, so it can only be thrown after catching
    /// one.
    /// </summary>
    [Serializable]
    public sealed class CannotPickException : NaiveException
    {
        /// <summary>
        /// Takes its message from the wrapped exception, for example a selection failure. A null
        /// argument throws NullReferenceException here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CannotPickException(Exception innerException) : base(innerException.Message, innerException) { }
    }
}
