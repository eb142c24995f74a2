using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;

namespace ValbeLia.IxtadorOtoscopy.Domain.Model
{
    /// <summary>
    /// An otoscopy test: the images taken of one ear.
    /// </summary>
    public interface IOtoscopy : ITest
    {
        Ear Ear { get; set; }

        IEnumerable<OtoscopyDetail> OtoscopyDetails { get; set; }
    }
}
