/*
 * Exception with a fixed message saying that a document's path is empty, exposing that Document
 * through Doc.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using NLog;

namespace RevitCommon
{
    /// <summary>
    /// 文档路径为空时抛出的异常。
    /// </summary>
    [Serializable]
    public class DocumentPathNullException : NaiveException
    {
        private readonly Document _doc;

        public DocumentPathNullException(Document doc) : base("文档的路径为空。") =>
            _doc = doc;

        public Document Doc => _doc;
    }
}
