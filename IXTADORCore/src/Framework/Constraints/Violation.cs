/*
 * Holds a message plus an optional list of child violations, forming a tree that ToString flattens
 * into text. Add attaches single children or sequences of them. The child list is created only
 * when something is first added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class Violation
    {
        private readonly string description;
        /// <summary>
        /// The list stays null until an Add call receives non-null input.
        /// </summary>
        private List<Violation> violations;

        /// <summary>
        /// An empty description still produces an empty line in ToString.
        /// </summary>
        public Violation()
        {
            this.description = String.Empty;
        }

        public Violation(string description)
        {
            this.description = description;
        }

        /// <summary>
        /// A null sequence is ignored, but null items inside a non-null sequence are added as they
        /// are.
        /// </summary>
        public void Add(IEnumerable<Violation> violationsToAdd)
        {
            if (violationsToAdd == null)
                return;

            if (violations == null)
                violations = new List<Violation>();

            violations.AddRange(violationsToAdd);
        }

        public void Add(Violation violationToAdd)
        {
            if (violationToAdd == null)
                return;

            if (violations == null)
                violations = new List<Violation>();

            violations.Add(violationToAdd);
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            // Each description ends with a line break and children follow in insertion order with
            // no indentation, so a parent with two childless children gives three lines.
            stringBuilder.AppendLine(description);

            if(violations != null)
            {
                foreach (var violation in violations)
                {
                    // The recursion lists grandchildren right after their own parent, depth first.
                    stringBuilder.Append(violation.ToString());
                }
            }
            return stringBuilder.ToString();
        }
    }
}
