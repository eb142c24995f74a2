/*
 * Defines a fixed set of named grids for arranging graphs, each with a row count, a column count
 * and a moniker such as "1x2", and keeps per-product lists that pair each grid with its moniker as
 * choices. The static fields build the six instances first and the lists from them afterwards, and
 * the static constructor makes OneByOne the default.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class GraphLayout : Enumeration<GraphLayout>
    {
        public static readonly GraphLayout OneByOne = new GraphLayout("1x1")
        {
            Rows = 1
            ,
            Columns = 1
        };

        public static readonly GraphLayout OneByTwo = new GraphLayout("1x2")
        {
            Rows = 1
            ,
            Columns = 2
        };

        public static readonly GraphLayout TwoByOne = new GraphLayout("2x1")
        {
            Rows = 2
            ,
            Columns = 1
        };

        public static readonly GraphLayout TwoByTwo = new GraphLayout("2x2")
        {
            Rows = 2
            ,
            Columns = 2
        };

        public static readonly GraphLayout FourByOne = new GraphLayout("4x1")
        {
            Rows = 4
            ,
            Columns = 1
        };

        public static readonly GraphLayout FourByTwo = new GraphLayout("4x2")
        {
            Rows = 4
            ,
            Columns = 2
        };

        /// <summary>
        /// Static fields initialize in textual order, so the six instances above already exist when
        /// these lists are built; moving a list above them would store null entries. This list has
        /// five entries and leaves out FourByTwo.
        /// </summary>
        public static List<Tuple<GraphLayout, string>> OaeGraphLayoutTuples = new List<Tuple<GraphLayout, string>>
        {
            new Tuple<GraphLayout, string>(OneByOne, OneByOne.Moniker),
            new Tuple<GraphLayout, string>(OneByTwo, OneByTwo.Moniker),
            new Tuple<GraphLayout, string>(TwoByOne, TwoByOne.Moniker),
            new Tuple<GraphLayout, string>(TwoByTwo, TwoByTwo.Moniker),
            new Tuple<GraphLayout, string>(FourByOne, FourByOne.Moniker)
        };

        /// <summary>
        /// Holds all six grids; ReflexGraphLayoutTuples below has the same entries in a separate
        /// list.
        /// </summary>
        public static List<Tuple<GraphLayout, string>> PatulousGraphLayoutTuples = new List<Tuple<GraphLayout, string>>
        {
            new Tuple<GraphLayout, string>(OneByOne, OneByOne.Moniker),
            new Tuple<GraphLayout, string>(OneByTwo, OneByTwo.Moniker),
            new Tuple<GraphLayout, string>(TwoByOne, TwoByOne.Moniker),
            new Tuple<GraphLayout, string>(TwoByTwo, TwoByTwo.Moniker),
            new Tuple<GraphLayout, string>(FourByOne, FourByOne.Moniker),
            new Tuple<GraphLayout, string>(FourByTwo, FourByTwo.Moniker)
        };

        public static List<Tuple<GraphLayout, string>> ReflexGraphLayoutTuples = new List<Tuple<GraphLayout, string>>
        {
            new Tuple<GraphLayout, string>(OneByOne, OneByOne.Moniker),
            new Tuple<GraphLayout, string>(OneByTwo, OneByTwo.Moniker),
            new Tuple<GraphLayout, string>(TwoByOne, TwoByOne.Moniker),
            new Tuple<GraphLayout, string>(TwoByTwo, TwoByTwo.Moniker),
            new Tuple<GraphLayout, string>(FourByOne, FourByOne.Moniker),
            new Tuple<GraphLayout, string>(FourByTwo, FourByTwo.Moniker)
        };
        
        /// <summary>
        /// Runs after every static field initializer, so OneByOne is already built when it becomes
        /// the default.
        /// </summary>
        static GraphLayout()
        {
            Enumeration<GraphLayout>.DefaultValue = OneByOne;
        }

        /// <summary>
        /// The moniker is passed as both base arguments.
        /// </summary>
        public GraphLayout(string moniker)
            : base(moniker, moniker)
        {
        }

        public int Rows { get; set; }

        public int Columns { get; set; }

        /// <summary>
        /// Computed on each read rather than stored, so a 4x2 layout gives 4 * 2 = 8, and any
        /// change to Rows or Columns shows up at once.
        /// </summary>
        public int GraphCount => Rows * Columns;
    }
}
