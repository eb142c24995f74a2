/*
 * A dialog service that also carries a settable patient of type T and a repository for that same
 * type.
 */
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;

namespace ValbeLia.IxtadorSuiteCore.Services
{
    /// <summary>
    /// Provides add/edit patient details.
    /// </summary>
    public interface IPatientEditService<T>:IDialogService
    {
        IPatientRepository<T> PatientRepository { get; set; }

        T Patient { get; set; }
    }

}
