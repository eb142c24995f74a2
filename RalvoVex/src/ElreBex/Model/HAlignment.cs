using System;
using System.Collections.Generic;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.ElreBex.Model
{
    /// <summary>
    /// Class defining the allowed horizontal alignment values.
    /// </summary>
    /// <remarks>Emulates an Enum.</remarks>
    public sealed class HAlignment : Enumeration<HAlignment>
    {
        #region Static

        /// <summary>
        /// Gets the left alignment.
        /// </summary>
        public static readonly HAlignment Left;

        /// <summary>
        /// Gets the center alignment.
        /// </summary>
        public static readonly HAlignment Center;

        /// <summary>
        /// Gets the right alignment.
        /// </summary>
        public static readonly HAlignment Right;

        /// <summary>
        /// Gets the HAlignment tuple.
        /// </summary>
        public static readonly List<Tuple<HAlignment, string>> HAlignmentTuples;

        /// <summary>
        /// Static constructor builds the predefined values
        /// </summary>
        static HAlignment()
        {
            // Create the individual members.

            Left = new HAlignment(HorizontalAlignment.Left.ToString(), HorizontalAlignment.Left.ToString());
            // Moniker and display name are both the WPF HorizontalAlignment member name, so a
            // moniker parses back into HorizontalAlignment with Enum.Parse.
            // HorizontalAlignment.Stretch has no member here.
            Center = new HAlignment(HorizontalAlignment.Center.ToString(), HorizontalAlignment.Center.ToString());
            // All three members must exist before the tuple list below reads their LinguaFranca.
            // Building the list or setting DefaultValue earlier would read null fields.
            Right = new HAlignment(HorizontalAlignment.Right.ToString(), HorizontalAlignment.Right.ToString());

            // Create and initialize the HAlignment tuple.

            HAlignmentTuples = new List<Tuple<HAlignment, string>>
            { 
                new Tuple<HAlignment, string>(Left, Left.LinguaFranca),
                new Tuple<HAlignment, string>(Center, Center.LinguaFranca),
                new Tuple<HAlignment, string>(Right, Right.LinguaFranca)
            };

            // Set the default value.

            DefaultValue = Left;
        }

        /// <summary>
        /// Constructor initializes the model member.
        /// </summary>
        /// <param name="moniker">The ixtadorCore name of the member.</param>
        /// <param name="linguaFranca">The display name of the member.</param>
        private HAlignment(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
