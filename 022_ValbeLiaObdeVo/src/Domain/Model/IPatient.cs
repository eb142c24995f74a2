using System;
using System.Collections.Generic;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// Patient with the sessions recorded for them.
    /// </summary>
    public interface IPatient : IPatientDemographics
    {
        /// <summary>
        /// Patient sessions.
        /// </summary>
        IEnumerable<Session> Sessions { get; }

        void Add(Session session);

        /// <summary>
        /// Returns the first session of type T that matches the predicate.
        /// </summary>
        T FindSession<T>(Predicate<T> match) where T : Session;
    }
}
