/*
 * A labelled action that a report component offers to run.
 */
using System;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IReportComponentTask
    {
        string Label { get; }
        Action Task { get; }
    }
}
