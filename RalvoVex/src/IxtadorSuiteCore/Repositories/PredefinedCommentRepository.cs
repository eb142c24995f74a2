using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NLog;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Repositories
{
    /// <summary>
    /// The predefined comments, kept in one file (PredefinedComment elements under a
    /// PredefinedCommentRepository root) written and read through the text factory, which encrypts
    /// it. Every call rereads the file, and every change writes it back; a missing or unreadable file
    /// reads as no comments.
    /// </summary>
    public class PredefinedCommentRepository : IPredefinedCommentRepository<PredefinedComment>
    {
        private const string CopySeparator = " - ";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string pathFilename;
        private readonly ITextReaderWriterFactory textReaderWriterFactory;

        public PredefinedCommentRepository(string pathFilename, ITextReaderWriterFactory textReaderWriterFactory)
        {
            this.pathFilename = ArgumentUtil.VerifyMandatoryArgument(pathFilename, "pathFilename");
            this.textReaderWriterFactory = ArgumentUtil.VerifyMandatoryArgument(textReaderWriterFactory, "textReaderWriterFactory");
        }

        public IEnumerable<PredefinedComment> GetPredefinedCommentList()
        {
            return Load();
        }

        public IEnumerable<PredefinedComment> GetPredefinedCommentList(PredefinedCommentType commentType)
        {
            return Load().Where(c => Equals(c.CommentType, commentType)).ToList();
        }

        /// <summary>
        /// Adds the comment; false when one with its EntityId is already stored or the file cannot be
        /// written.
        /// </summary>
        public bool SaveNewComment(PredefinedComment comment)
        {
            var comments = Load();
            if (comment == null || comments.Any(c => c.EntityId == comment.EntityId))
            {
                return false;
            }

            comments.Add(comment);
            return Save(comments);
        }

        /// <summary>
        /// Replaces the stored comment with the same EntityId; false when there is none.
        /// </summary>
        public bool UpdateComment(PredefinedComment comment)
        {
            var comments = Load();
            var index = comment == null ? -1 : comments.FindIndex(c => c.EntityId == comment.EntityId);
            if (index < 0)
            {
                return false;
            }

            comments[index] = comment;
            return Save(comments);
        }

        public bool DeleteComment(PredefinedComment comment)
        {
            var comments = Load();
            return comment != null && comments.RemoveAll(c => c.EntityId == comment.EntityId) > 0 && Save(comments);
        }

        /// <summary>
        /// True when another comment (another EntityId) has this name, whatever its type.
        /// </summary>
        public bool DuplicateNameExists(string name, Guid commentId)
        {
            return Load().Any(c => c.EntityId != commentId && string.Equals(c.Name, name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// "New", or "New(1)", "New(2)"... when that name is taken.
        /// </summary>
        public string GetNextNewName(PredefinedCommentType commentType)
        {
            return GetFreeName(Resources.NewPhrase, n => Resources.NewPhrase + "(" + n + ")");
        }

        /// <summary>
        /// The name with the copy moniker and the first free number, as the general configuration
        /// names copied examiners: "Name - - Copy(1)", then "(2)"...
        /// </summary>
        public string GetNextCopyName(PredefinedCommentType commentType, string name)
        {
            return GetFreeName(name + CopySeparator + Resources.FileDuplicateCopyMoniker + "(1)",
                n => name + CopySeparator + Resources.FileDuplicateCopyMoniker + "(" + (n + 1) + ")");
        }

        /// <summary>
        /// Adds an imported comment under a fresh EntityId; a taken name gets the copy moniker.
        /// </summary>
        public bool CopyComment(PredefinedComment comment)
        {
            if (comment == null)
            {
                return false;
            }

            var name = DuplicateNameExists(comment.Name, Guid.Empty) ? GetNextCopyName(comment.CommentType, comment.Name) : comment.Name;
            return SaveNewComment(new PredefinedComment(comment.CommentType, name, comment.RtfText));
        }

        private string GetFreeName(string first, Func<int, string> numbered)
        {
            var names = new HashSet<string>(Load().Select(c => c.Name), StringComparer.CurrentCultureIgnoreCase);
            var name = first;
            for (var i = 1; names.Contains(name); i++)
            {
                name = numbered(i);
            }

            return name;
        }

        private List<PredefinedComment> Load()
        {
            var comments = new List<PredefinedComment>();
            if (!File.Exists(pathFilename))
            {
                return comments;
            }

            try
            {
                using (var reader = textReaderWriterFactory.CreateTextReader(pathFilename))
                {
                    var root = XDocument.Load(reader).Root;
                    foreach (var element in root?.Elements(PredefinedCommentXmlMonikers.ElementPredefinedComment) ?? Enumerable.Empty<XElement>())
                    {
                        comments.Add(PredefinedCommentXml.Convert<PredefinedComment>(element));
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                Logger.Warn("Failed to read the predefined comments from '" + pathFilename + "'");
            }

            return comments;
        }

        private bool Save(IEnumerable<PredefinedComment> comments)
        {
            try
            {
                var directory = Path.GetDirectoryName(pathFilename);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var root = new XElement(PredefinedCommentXmlMonikers.ElementRepositoryRoot, comments.Select(c => PredefinedCommentXml.Convert(c)));
                using (var writer = textReaderWriterFactory.CreateTextWriter(pathFilename))
                {
                    new XDocument(root).Save(writer);
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.Warn("Failed to save the predefined comments into '" + pathFilename + "' because " + exception.Message);
                return false;
            }
        }
    }
}
