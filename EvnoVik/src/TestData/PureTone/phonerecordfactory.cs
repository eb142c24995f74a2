/*
 * Builds audiogram point records through a family of AudLogicRecordFactory subclasses: phone, HF
 * phone, insert phone, mastoid bone, forehead bone, free field, aided free field and CI free
 * field. Each factory passes itself to its record's constructor and keeps the new record in the
 * inherited AudPoint member. CreateAudLogicRecord only builds the record.
 * CreateAudLogicRecordFromAudTonePointRecord also runs SetTag, SetImageIndex, SetLineToDashedLine
 * and SetLineToBlackColor on the record's TonePoint. Subclasses change behaviour only by
 * overriding these hooks, and the phone and bone factories pass false as the last SetImageIndex
 * argument while the free-field ones pass true.
 */
using EvnoVik.TestData.PureTone;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Phone factory
    /// </summary>
    public class PhoneRecordFactory : AudLogicRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Forwards every argument unchanged to the base constructor that takes an integer index.
        /// The phone factory adds no fields of its own, so the Condition, Tag and image index
        /// members that the overrides below read all come from the base class.
        /// </summary>
        public PhoneRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Overload that hands an existing AudTonePointRecord to the base in place of the index,
        /// with all other arguments passed through in the same order.
        /// </summary>
        public PhoneRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        /// <summary>
        /// Creates a PhoneRecord and stores it in AudPoint before returning it. Unlike
        /// CreateAudLogicRecordFromAudTonePointRecord, it sets no tag, image index or line style.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecord()
        {
            // Passing this gives the new record a reference to the factory that built it.
            AudPoint = new PhoneRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Formats the inherited Tag pattern with a Phone symbol name as argument 0. VibroTactile
        /// is checked first and gives Phone_VT, then a NoResponse status gives Phone_NR, and every
        /// other status gives plain Phone. A vibrotactile NoResponse point therefore gets Phone_VT.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            // Every branch below assigns this, so the phone tag is always one of the three
            // formatted values.
            string ret = "";

            if (point.VibroTactile)
            {
                ret = string.Format(Tag, string.Format("{0}_VT", SymbolConductionTypes.Phone.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.Phone.ToString()));
            }
            else
            {
                ret = string.Format(Tag, SymbolConductionTypes.Phone.ToString());
            }

            // The result is written straight onto the point; the method returns nothing.
            point.Tag = ret;
        }

        /// <summary>
        /// Picks the air-conduction symbol for the ear in Condition. It passes whether masking is
        /// on, a fixed false, whether the point has NoResponse status, and whether it is
        /// vibrotactile.
        /// </summary>
        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            // Any EarSide value other than Left goes to the right-ear branch.
            if (Condition.EarSide == EarSide.Left)
            {
                // The integer from GetACImageIndex is cast to the left-ear symbol enum, and only
                // LeftImageIndex is recomputed here.
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetACImageIndex(Condition.EarSide,
                                                                    Condition.Masked,
                                                                    false,
                                                                    point.TonePointStatus == PointStatus.NoResponse,
                                                                    point.VibroTactile);
            }
            else
            {
                // The right-ear branch casts the same kind of lookup result to the right-ear
                // symbol enum and updates only RightImageIndex.
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetACImageIndex(Condition.EarSide,
                                                                    Condition.Masked,
                                                                    false,
                                                                    point.TonePointStatus == PointStatus.NoResponse,
                                                                    point.VibroTactile);
            }

            // Both factory members are copied to the point, so the side not recomputed in this
            // call keeps whatever value the factory already held in that member.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }

        /// <summary>
        /// Builds a PhoneRecord and then fills the display fields of its TonePoint. The test type
        /// handed to SetImageIndex is read from the new record's Condition.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            // AudPoint is replaced before the fill steps, so the hooks below act on this new
            // record's TonePoint rather than on an earlier one.
            AudPoint = new PhoneRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            // The last argument is false for the phone and bone factories; the free-field
            // factories pass true.
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);
            // The phone factory does not override SetLineToDashedLine or SetLineToBlackColor, so
            // the inherited behaviour applies to phone points.
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }

        #endregion
    }

    /// <summary>
    /// HF Phone factory
    /// </summary>
    public class HFPhoneRecordFactory : PhoneRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Forwards everything through PhoneRecordFactory. HF phones differ from phones only in
        /// record type and symbol name, and they share the phone SetHLImageIndex air-conduction
        /// logic.
        /// </summary>
        public HFPhoneRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Existing-point overload, passed through PhoneRecordFactory to the base unchanged.
        /// </summary>
        public HFPhoneRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        /// <summary>
        /// Overrides the phone version so that the stored and returned record is an HFPhoneRecord;
        /// AudPoint is overwritten on each call.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecord()
        {
            AudPoint = new HFPhoneRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Uses the same priority as the phone tag (vibrotactile, then NoResponse, then plain) with
        /// the HFPhone symbol name. For example, a non-vibrotactile NoResponse point gets
        /// HFPhone_NR.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            string ret = "";

            if (point.VibroTactile)
            {
                ret = string.Format(Tag, string.Format("{0}_VT", SymbolConductionTypes.HFPhone.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.HFPhone.ToString()));
            }
            else
            {
                ret = string.Format(Tag, SymbolConductionTypes.HFPhone.ToString());
            }

            point.Tag = ret;
        }

        /// <summary>
        /// Repeats the phone fill sequence with an HFPhoneRecord. The override is needed because
        /// the inherited version would construct a PhoneRecord.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            AudPoint = new HFPhoneRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            // This class has no SetHLImageIndex override, so the PhoneRecordFactory version
            // applies to HF points.
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }

    /// <summary>
    /// Insert Phone factory
    /// </summary>
    public class InsertPhoneRecordFactory : PhoneRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Forwards all arguments through PhoneRecordFactory; insert phones differ from phones only
        /// in record type and symbol name.
        /// </summary>
        public InsertPhoneRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Existing-point overload, forwarded unchanged.
        /// </summary>
        public InsertPhoneRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        public override AudLogicRecord CreateAudLogicRecord()
        {
            // Replaces the phone record with an InsertPhoneRecord and keeps it in AudPoint.
            AudPoint = new InsertPhoneRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Tags with the InsertPhone name. For example, any vibrotactile point gets InsertPhone_VT
        /// whatever its status, and a NoResponse point gets InsertPhone_NR.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            string ret = "";

            if (point.VibroTactile)
            {
                ret = string.Format(Tag, string.Format("{0}_VT", SymbolConductionTypes.InsertPhone.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.InsertPhone.ToString()));
            }
            else
            {
                ret = string.Format(Tag, SymbolConductionTypes.InsertPhone.ToString());
            }

            point.Tag = ret;
        }

        /// <summary>
        /// Runs the same four-step fill as the phone factory on an InsertPhoneRecord, with the
        /// image index logic inherited from PhoneRecordFactory.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            AudPoint = new InsertPhoneRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }

    /// <summary>
    /// BoneMastoid factory
    /// </summary>
    public class BoneMastoidRecordFactory : AudLogicRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Derives directly from AudLogicRecordFactory rather than from the phone factory, and is
        /// the base that BoneForeheadRecordFactory extends.
        /// </summary>
        public BoneMastoidRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Existing-point overload, forwarded unchanged to the base.
        /// </summary>
        public BoneMastoidRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        /// <summary>
        /// Creates a BoneMastoidRecord without filling any tag or image data.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecord()
        {
            AudPoint = new BoneMastoidRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Unlike the other factories, the mastoid tag also separates assigned from unassigned
        /// points, using fixed BCUnassgined names instead of the BC symbol name.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            string ret = "";

            // Vibrotactile points get BC_VT when their status is Normal and BCUnassgined_VT when
            // it is Unassigned.
            if (point.VibroTactile)
            {
                if (point.TonePointStatus == PointStatus.Normal)
                {
                    ret = string.Format(Tag, string.Format("{0}_VT", SymbolConductionTypes.BC.ToString()));
                }
                else if (point.TonePointStatus == PointStatus.Unassigned)
                {
                    ret = string.Format(Tag, "BCUnassgined_VT");
                }
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                // A non-vibrotactile NoResponse point gets BC_NR.
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.BC.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.Normal)
            {
                ret = string.Format(Tag, SymbolConductionTypes.BC.ToString());
            }
            else if (point.TonePointStatus == PointStatus.UnassignedNoResponse)
            {
                // UnassignedNoResponse gives BCUnassgined_NR. The final else catches every
                // remaining status, including Unassigned, as BCUnassgined.
                ret = string.Format(Tag, "BCUnassgined_NR");
            }
            else
            {
                ret = string.Format(Tag, "BCUnassgined");
            }

            point.Tag = ret;
        }

        /// <summary>
        /// Picks the bone-conduction symbol after folding the assigned and unassigned statuses into
        /// two flags for GetBCImageIndex.
        /// </summary>
        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            bool isUnassigned = point.TonePointStatus == PointStatus.Unassigned || point.TonePointStatus == PointStatus.UnassignedNoResponse;
            // noResponse tests the unassigned no-response status when isUnassigned is true, and
            // the plain NoResponse status otherwise. Traced: UnassignedNoResponse gives
            // isUnassigned true and noResponse true, Unassigned gives true and false, NoResponse
            // gives false and true, and Normal gives false and false.
            bool noResponse = isUnassigned ? point.TonePointStatus == PointStatus.UnassignedNoResponse : point.TonePointStatus == PointStatus.NoResponse;
            if (Condition.EarSide == EarSide.Left)
            {
                // Only the ear named in Condition gets a fresh index; the other member is left as
                // it was.
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar) SymbolType.GetBCImageIndex(Condition.EarSide,
                                                                 Condition.Masked,
                                                                 noResponse,
                                                                 isUnassigned,
                                                                 point.VibroTactile);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar) SymbolType.GetBCImageIndex(Condition.EarSide,
                                                                 Condition.Masked,
                                                                 noResponse,
                                                                 isUnassigned,
                                                                 point.VibroTactile);
            }

            // As in the phone factory, both members are copied, so the side that was not
            // recomputed carries its earlier factory value onto the point.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }
        /// <summary>
        /// Bone points always draw with a dashed line whatever their status, and
        /// BoneForeheadRecordFactory inherits this.
        /// </summary>
        protected override void SetLineToDashedLine(AudTonePointRecord point)
        {
            point.IsDashedLine = true;
        }
        /// <summary>
        /// Runs the same fill sequence as the phone factories, but here SetLineToDashedLine
        /// resolves to the override above, so the point ends up dashed.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            AudPoint = new BoneMastoidRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);
            SetLineToDashedLine(AudPoint.TonePoint);
            // This class does not override SetLineToBlackColor, so the base rule applies here; the
            // forehead subclass replaces it.
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }

        #endregion
    }

    /// <summary>
    /// BoneForehead factory
    /// </summary>
    public class BoneForeheadRecordFactory : BoneMastoidRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Extends the mastoid factory, so it keeps the always-dashed line but replaces the tag,
        /// image, line colour and vibrotactile handling.
        /// </summary>
        public BoneForeheadRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Existing-point overload, forwarded through BoneMastoidRecordFactory unchanged.
        /// </summary>
        public BoneForeheadRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        /// <summary>
        /// Returns a BoneForeheadRecord rather than the mastoid record type.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecord()
        {
            AudPoint = new BoneForeheadRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Does not reuse the mastoid unassigned handling. Only BCForehead_VT, BCForehead_NR and
        /// plain BCForehead are produced, so a non-vibrotactile Unassigned point gets the plain
        /// tag.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            string ret = "";

            if (point.VibroTactile)
            {
                ret = string.Format(Tag, string.Format("{0}_VT", SymbolConductionTypes.BCForehead.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.BCForehead.ToString()));
            }
            else
            {
                ret = string.Format(Tag, SymbolConductionTypes.BCForehead.ToString());
            }

            point.Tag = ret;
        }

        /// <summary>
        /// Uses GetBCForeheadImageIndex, which takes no unassigned flag. Its no-response flag comes
        /// only from the plain NoResponse status, so an UnassignedNoResponse point is not passed as
        /// no response here.
        /// </summary>
        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            if (Condition.EarSide == EarSide.Left)
            {
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetBCForeheadImageIndex(Condition.EarSide,
                                                                         Condition.Masked,
                                                                         point.TonePointStatus == PointStatus.NoResponse,
                                                                         point.VibroTactile);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetBCForeheadImageIndex(Condition.EarSide,
                                                                          Condition.Masked,
                                                                          point.TonePointStatus == PointStatus.NoResponse,
                                                                          point.VibroTactile);
            }

            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }

        /// <summary>
        /// Always clears the black line flag for forehead bone points.
        /// </summary>
        protected override void SetLineToBlackColor(AudTonePointRecord point)
        {
            point.IsBlackLine = false;
        }

        /// <summary>
        /// Overrides with an empty body, so calling SetVibroTactile on this factory leaves the
        /// point unchanged.
        /// </summary>
        protected override void SetVibroTactile(AudTonePointRecord point)
        {
        }

        /// <summary>
        /// Runs the same sequence, but the dashed step resolves to the mastoid override and the
        /// colour step to the override above that sets false.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            AudPoint = new BoneForeheadRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }

    /// <summary>
    /// FF factory
    /// </summary>
    public class FFRecordFactory : AudLogicRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Free-field factory derived from AudLogicRecordFactory. FFAidedRecordFactory and
        /// FFCIRecordFactory extend it and inherit its line colour rule.
        /// </summary>
        public FFRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Existing-point overload, forwarded unchanged to the base.
        /// </summary>
        public FFRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        /// <summary>
        /// Creates an FFRecord and stores it in AudPoint.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecord()
        {
            AudPoint = new FFRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Free-field tags distinguish the occluded non-test ear statuses.
        /// NonTestEarOccludedNoResponse gives FF_NR_Colored, NonTestEarOccluded gives FF_Colored,
        /// NoResponse gives FF_NR, and any other status gives plain FF. There is no vibrotactile
        /// branch, unlike the phone and bone tags.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            string ret = "";

            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR_Colored", SymbolConductionTypes.FF.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                ret = string.Format(Tag, string.Format("{0}_Colored", SymbolConductionTypes.FF.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.FF.ToString()));
            }
            else
            {
                ret = string.Format(Tag, SymbolConductionTypes.FF.ToString());
            }

            point.Tag = ret;
        }

        /// <summary>
        /// Passes the whole TonePointStatus to GetFFImageIndex instead of a no-response flag,
        /// together with the masked flag and Condition.ApplyBilateralLogic.
        /// </summary>
        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            if (Condition.EarSide == EarSide.Left)
            {
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFImageIndex(Condition.EarSide,
                                                                    Condition.Masked,
                                                                    Condition.ApplyBilateralLogic,
                                                                    point.TonePointStatus);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFImageIndex(Condition.EarSide,
                                                                    Condition.Masked,
                                                                    Condition.ApplyBilateralLogic,
                                                                    point.TonePointStatus);
            }

            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }

        /// <summary>
        /// A point gets a black line when bilateral logic applies, when it is unmasked with Normal
        /// or NoResponse status, or when it is masked and the current symbol set has a black masked
        /// speaker symbol.
        /// </summary>
        protected override void SetLineToBlackColor(AudTonePointRecord point)
        {
            // The null test on SymbolSet runs first, so a missing symbol set yields false without
            // reading HasBlackMaskedSpeakerSymbol.
            bool hasBlackLine = SymbolImages.SymbolSet != null && (Condition.Masked && SymbolImages.SymbolSet.HasBlackMaskedSpeakerSymbol);

            // Traced: an unmasked Normal point gives true. An unmasked NonTestEarOccluded point
            // without bilateral logic gives false, because hasBlackLine is also false when
            // unmasked. A masked point without bilateral logic gives true only if SymbolSet exists
            // and has the black masked flag.
            point.IsBlackLine = (Condition.ApplyBilateralLogic ||
                                (!Condition.Masked && (point.TonePointStatus == PointStatus.NoResponse ||
                                                       point.TonePointStatus == PointStatus.Normal))) || hasBlackLine;
        }

        /// <summary>
        /// Runs the same four steps as the other factories but passes true as the last
        /// SetImageIndex argument, and the colour step uses the override above.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            AudPoint = new FFRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);
            // No free-field factory here overrides SetLineToDashedLine, so the base behaviour
            // applies.
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }

        #endregion
    }

    /// <summary>
    /// FFAided factory
    /// </summary>
    public class FFAidedRecordFactory : FFRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Extends the free-field factory; the line colour rule comes from FFRecordFactory and the
        /// dashed-line behaviour from its base.
        /// </summary>
        public FFAidedRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Existing-point overload, forwarded through FFRecordFactory unchanged.
        /// </summary>
        public FFAidedRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        /// <summary>
        /// Returns an FFAidedRecord and keeps it in AudPoint.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecord()
        {
            AudPoint = new FFAidedRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Mirrors the free-field tag rules with the FFAided name. For example, a
        /// NonTestEarOccluded point gets FFAided_Colored and a NoResponse point gets FFAided_NR.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            string ret = "";

            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR_Colored", SymbolConductionTypes.FFAided.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                ret = string.Format(Tag, string.Format("{0}_Colored", SymbolConductionTypes.FFAided.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.FFAided.ToString()));
            }
            else
            {
                ret = string.Format(Tag, SymbolConductionTypes.FFAided.ToString());
            }

            point.Tag = ret;
        }

        /// <summary>
        /// Unlike the free-field version, GetFFAidedImageIndex receives no masked flag, only the
        /// ear, the bilateral logic value and the status.
        /// </summary>
        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            if (Condition.EarSide == EarSide.Left)
            {
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFAidedImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic,
                                                                    point.TonePointStatus);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFAidedImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic,
                                                                    point.TonePointStatus);
            }

            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }

        /// <summary>
        /// Runs the same free-field sequence with an FFAidedRecord. The inherited
        /// SetLineToBlackColor still reads Condition.Masked even though the image lookup above does
        /// not.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            AudPoint = new FFAidedRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }


    /// <summary>
    /// FFCI factory
    /// </summary>
    public class FFCIRecordFactory : FFRecordFactory
    {
        #region Constructors

        /// <summary>
        /// Another FFRecordFactory subclass, shaped like the aided factory but using the FFCI
        /// record and symbol names.
        /// </summary>
        public FFCIRecordFactory(int index,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(index,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        /// <summary>
        /// Existing-point overload, forwarded through FFRecordFactory unchanged.
        /// </summary>
        public FFCIRecordFactory(AudTonePointRecord rd,
                                  AudMeasConditionsRecord cond,
                                  AudTestType measurementType,
                                  int stimFreq,
                                  int stimLevel,
                                  string stimTransducerGuid,
                                  int maskingFreq,
                                  int maskingLevel,
                                  string maskingTransducerGuid,
                                  EarSide maskingEarSide,
                                  PointStatus ptStatus
            )
            : base(rd,
                   cond,
                   measurementType,
                   stimFreq,
                   stimLevel,
                   stimTransducerGuid,
                   maskingFreq,
                   maskingLevel,
                   maskingTransducerGuid,
                   maskingEarSide,
                   ptStatus
            )
        {
        }

        #endregion

        #region Create Factory Method

        public override AudLogicRecord CreateAudLogicRecord()
        {
            // Returns an FFCIRecord and keeps it in AudPoint.
            AudPoint = new FFCIRecord(this);
            return AudPoint;
        }

        /// <summary>
        /// Uses the same status order as the other free-field tags with the FFCI name. A
        /// NonTestEarOccludedNoResponse point gets FFCI_NR_Colored because that case is tested
        /// before NonTestEarOccluded and NoResponse.
        /// </summary>
        protected override void SetTag(AudTonePointRecord point)
        {
            string ret = "";

            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR_Colored", SymbolConductionTypes.FFCI.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                ret = string.Format(Tag, string.Format("{0}_Colored", SymbolConductionTypes.FFCI.ToString()));
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                ret = string.Format(Tag, string.Format("{0}_NR", SymbolConductionTypes.FFCI.ToString()));
            }
            else
            {
                ret = string.Format(Tag, SymbolConductionTypes.FFCI.ToString());
            }

            point.Tag = ret;
        }

        /// <summary>
        /// GetFFCIImageIndex takes the same three inputs as the aided lookup and no masked flag.
        /// </summary>
        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            if (Condition.EarSide == EarSide.Left)
            {
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFCIImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic,
                                                                    point.TonePointStatus );
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFCIImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic,
                                                                    point.TonePointStatus);
            }

            // Both sides are copied to the point, including the one not updated above.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }

        /// <summary>
        /// Constructs an FFCIRecord, fills its tag and image index with true as the last
        /// SetImageIndex argument, and applies the inherited dashed and black line rules.
        /// </summary>
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            AudPoint = new FFCIRecord(this);

            //Set Data
            SetTag(AudPoint.TonePoint);
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }

}
