/*
 * Keeps a raw magnitude and phase read from a data reader, exposes them as a polar vector, and
 * subtracts a reference vector in a way chosen by the baseline mode.
 */
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;
using BaselineMode = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.BaselineMode;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public class ImmittanceVector
    {
        private short Immittance;
        private short _phase;

        /// <summary>
        /// Reads two Int16 values in order, magnitude first and then phase, so swapping these lines
        /// would swap the fields.
        /// </summary>
        public void Load(AllegroDataReader dataReader)
        {
            Immittance = dataReader.NextInt16();
            _phase = dataReader.NextInt16();
        }

        public Vector Vector
        {
          get
          {
            // The angle is the phase divided by 8192, so a phase of 8192 gives theta 1.0.
            double theta = _phase / 8192.0;
            return new PolarVector(theta, this.Immittance);
          }
        }

        public Vector SubtractVectors(ImmittanceVector reference, BaselineMode mode)
        {
          Vector vector1 = reference.Vector;
          Vector vector2 = this.Vector;
          // Modes 0 and 1 subtract lengths only, so 500 minus a reference of 300 gives length 200
          // at angle 0. Modes 2 and 3 subtract the X and Y components, and other modes return this
          // vector. Because reference.Vector is read before the switch, reference must be non-null
          // in every mode.
          switch ((int) mode)
          {
            case 0:
            case 1:
              return new PolarVector(0.0, vector2.V - vector1.V);
            case 2:
            case 3:
              return vector2 - vector1;
            default:
              return this.Vector;
          }
        }

        public short ImmittanceValue
        {
          get
          {
            return this.Immittance;
          }
          set
          {
            this.Immittance = value;
          }
        }

        public short PhaseValue
        {
          get
          {
            return this._phase;
          }
          set
          {
            this._phase = value;
          }
        }
    }
}
