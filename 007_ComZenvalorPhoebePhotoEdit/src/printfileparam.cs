/*
 * Packs a set of print options into one integer and unpacks it again, using BitVector32 sections.
 * The paper type, colour-correction flag and material mode live in static fields of
 * PrintInchParam, so they are shared by every instance, and setting the integer on any
 * PrintListParam changes them for all. Reading iPrintListParam first rebuilds the bits from those
 * statics and from five per-size entries. Writing it replaces the bits and pushes them back out to
 * the statics and the entries. PrintInchParam then combines the same statics with its own material
 * to build a four-bit flag word.
 */
using System.Collections;
using System.Collections.Specialized;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 打印参数类
    /// </summary>
    public class PrintListParam
    {
        #region 数据
        /// <summary>
        /// The bit layout comes from the sections built in InitData: bit 0 is paper type, bit 1 is
        /// colour correction, bits 2–3 are the material mode, and bits 4–8 hold the material for
        /// photo sizes 0–4. For example, 88 (bits 3, 4 and 6) decodes as Fuji, correction on, mode
        /// 2 (DEPENDING), and HANYUAN for sizes 0 and 2, with YESHENG for the other sizes.
        /// </summary>
        public int iPrintListParam
        {
            get
            {
                // The getter is not a plain read. It first overwrites the stored bits from the
                // current statics and array, so it reflects changes made elsewhere since the last
                // set.
                GetListParam();
                return m_printListParamBV.Data;
            }
            set
            {
                // Every bit is replaced here, including bits that the current mode does not use.
                // SetListParam then copies the bits out to the shared statics and the array
                // entries.
                m_printListParamBV = new BitVector32(value);
                SetListParam();
            }
        }
        public ArrayList PrintProjectParamperInchArray { get; set; }
        /// <summary>
        /// Only updated by InitData's sections, the setter and GetListParam. Bits above bit 8 are
        /// kept as given, but nothing reads them.
        /// </summary>
        private BitVector32 m_printListParamBV;
        private BitVector32.Section mySect1;
        private BitVector32.Section mySect2;
        private BitVector32.Section mySect3;
        private BitVector32.Section mySect4;
        private BitVector32.Section mySect5;
        private BitVector32.Section mySect6;
        private BitVector32.Section mySect7;
        private BitVector32.Section mySect8;
        #endregion
        #region 成员函数
        public PrintListParam(int param)
        {
            // InitData must run before the property is assigned. The setter needs the sections and
            // the array, and with default sections every read and write would hit the wrong bits.
            InitData();
            this.iPrintListParam = param;
        }
        private PrintListParam()
        { }
        private void InitData()
        {
            // CreateSection(1) reserves one bit and CreateSection(2) reserves two. Each section is
            // chained after the previous one, so the sections sit in bits 0, 1, 2–3, 4, 5, 6, 7
            // and 8, in that order.
            mySect1 = BitVector32.CreateSection(1);
            mySect2 = BitVector32.CreateSection(1, mySect1);
            mySect3 = BitVector32.CreateSection(2, mySect2);
            mySect4 = BitVector32.CreateSection(1, mySect3);
            mySect5 = BitVector32.CreateSection(1, mySect4);
            mySect6 = BitVector32.CreateSection(1, mySect5);
            mySect7 = BitVector32.CreateSection(1, mySect6);
            mySect8 = BitVector32.CreateSection(1, mySect7);
            // Five entries are created in order for sizes 0–4, so position i holds photosize i.
            // SetListParam relies on this when it indexes by position. All entries start as
            // YESHENG.
            PrintProjectParamperInchArray = new ArrayList();
            PrintInchParam param;
            param = new PrintInchParam(PaperMeterial.YESHENG, (PhotoSize)0);
            PrintProjectParamperInchArray.Add(param);
            param = new PrintInchParam(PaperMeterial.YESHENG, (PhotoSize)1);
            PrintProjectParamperInchArray.Add(param);
            param = new PrintInchParam(PaperMeterial.YESHENG, (PhotoSize)2);
            PrintProjectParamperInchArray.Add(param);
            param = new PrintInchParam(PaperMeterial.YESHENG, (PhotoSize)3);
            PrintProjectParamperInchArray.Add(param);
            param = new PrintInchParam(PaperMeterial.YESHENG, (PhotoSize)4);
            PrintProjectParamperInchArray.Add(param);
        }
        /// <summary>
        /// 刷新智能打印参数列表的整数值（其值从数组中得来）
        /// </summary>
        public void RefreshiPrintListParambyArray()
        {
            // GetListParam folds the statics and array into the bits. The setter then re-applies
            // them. In GUANGMIAN or RONGMAIN mode this forces every entry to that mode's single
            // material.
            GetListParam();
            iPrintListParam = m_printListParamBV.Data;
        }
        private void SetListParam()
        {
            // Raw value 1 means Kodak. Any other value (only 0 fits in one bit) means Fuji.
            if (m_printListParamBV[mySect1] == 1)
            {
                PrintInchParam.papertype = PaperType.Type_Kodak;
            }
            else
            {
                PrintInchParam.papertype = PaperType.Type_Fuji;
            }
            // The bit is inverted: 1 turns colour correction off and 0 turns it on.
            if (m_printListParamBV[mySect2] == 1)
            {
                PrintInchParam.bColorCorrection = false;
            }
            else
            {
                PrintInchParam.bColorCorrection = true;
            }
            // In modes 0 and 1 every entry gets one material and bits 4–8 are ignored. They still
            // hold their values, for later use if the mode becomes DEPENDING.
            if (m_printListParamBV[mySect3] == 0)
            {
                PrintInchParam.paperMeterialRadioSet = PaperMeterialRadioSet.GUANGMIAN;
                for (int i = 0; i < PrintProjectParamperInchArray.Count; i++)
                {
                    (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.YESHENG;
                }
            }
            else if (m_printListParamBV[mySect3] == 1)
            {
                PrintInchParam.paperMeterialRadioSet = PaperMeterialRadioSet.RONGMAIN;
                for (int i = 0; i < PrintProjectParamperInchArray.Count; i++)
                {
                    (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.HANYUAN;
                }
            }
            else
            {
                // Reached for raw value 2 and also for 3, since the section is two bits wide. A
                // later GetListParam writes 2 back.
                PrintInchParam.paperMeterialRadioSet = PaperMeterialRadioSet.DEPENDING;
                for (int i = 0; i < PrintProjectParamperInchArray.Count; i++)
                {
                    // Matches by array position, not by photosize. Any entries beyond the fifth
                    // are left unchanged.
                    switch (i)
                    {
                        case 0:
                            if (m_printListParamBV[mySect4] == 0)
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.YESHENG;
                            }
                            else
                            {
                                (PrintProjectParamperInchArray[0] as PrintInchParam).InchPaperMeterial = PaperMeterial.HANYUAN;
                            }
                            break;
                        case 1:
                            if (m_printListParamBV[mySect5] == 0)
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.YESHENG;
                            }
                            else
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.HANYUAN;
                            }
                            break;
                        case 2:
                            if (m_printListParamBV[mySect6] == 0)
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.YESHENG;
                            }
                            else
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.HANYUAN;
                            }
                            break;
                        case 3:
                            if (m_printListParamBV[mySect7] == 0)
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.YESHENG;
                            }
                            else
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.HANYUAN;
                            }
                            break;
                        case 4:
                            if (m_printListParamBV[mySect8] == 0)
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.YESHENG;
                            }
                            else
                            {
                                (PrintProjectParamperInchArray[i] as PrintInchParam).InchPaperMeterial = PaperMeterial.HANYUAN;
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Writes the shared statics and array back into the bits, mirroring SetListParam. Only the
        /// sections that the current state decides are touched; the rest keep whatever the last set
        /// stored.
        /// </summary>
        private void GetListParam()
        {
            if (PrintInchParam.papertype == PaperType.Type_Kodak)
            {
                m_printListParamBV[mySect1] = 1;
            }
            else
            {
                m_printListParamBV[mySect1] = 0;
            }
            if (PrintInchParam.bColorCorrection == false)
            {
                m_printListParamBV[mySect2] = 1;
            }
            else
            {
                m_printListParamBV[mySect2] = 0;
            }
            // In DEPENDING mode each entry sets its own bit. Unlike SetListParam, the entry is
            // found by its photosize value, so its position in the array does not matter.
            if (PrintInchParam.paperMeterialRadioSet == PaperMeterialRadioSet.DEPENDING)
            {
                m_printListParamBV[mySect3] = 2;
                foreach (PrintInchParam param in PrintProjectParamperInchArray)
                {
                    switch (param.photosize)
                    {
                        case (PhotoSize)0:
                            // A material other than HANYUAN or YESHENG leaves this size's bit
                            // unchanged.
                            if (param.InchPaperMeterial == PaperMeterial.HANYUAN)
                            {
                                m_printListParamBV[mySect4] = 1;
                            }
                            else if (param.InchPaperMeterial == PaperMeterial.YESHENG)
                            {
                                m_printListParamBV[mySect4] = 0;
                            }
                            break;
                        case (PhotoSize)1:
                            if (param.InchPaperMeterial == PaperMeterial.HANYUAN)
                            {
                                m_printListParamBV[mySect5] = 1;
                            }
                            else if (param.InchPaperMeterial == PaperMeterial.YESHENG)
                            {
                                m_printListParamBV[mySect5] = 0;
                            }
                            break;
                        case (PhotoSize)2:
                            if (param.InchPaperMeterial == PaperMeterial.HANYUAN)
                            {
                                m_printListParamBV[mySect6] = 1;
                            }
                            else if (param.InchPaperMeterial == PaperMeterial.YESHENG)
                            {
                                m_printListParamBV[mySect6] = 0;
                            }
                            break;
                        case (PhotoSize)3:
                            if (param.InchPaperMeterial == PaperMeterial.HANYUAN)
                            {
                                m_printListParamBV[mySect7] = 1;
                            }
                            else if (param.InchPaperMeterial == PaperMeterial.YESHENG)
                            {
                                m_printListParamBV[mySect7] = 0;
                            }
                            break;
                        case (PhotoSize)4:
                            if (param.InchPaperMeterial == PaperMeterial.HANYUAN)
                            {
                                m_printListParamBV[mySect8] = 1;
                            }
                            else if (param.InchPaperMeterial == PaperMeterial.YESHENG)
                            {
                                m_printListParamBV[mySect8] = 0;
                            }
                            break;
                    }
                }
            }
            else
            {
                // Bits 4–8 are not touched in these modes, so per-size choices saved earlier
                // survive a round trip. A mode value outside the three tested leaves bits 2–3 as
                // they were.
                if (PrintInchParam.paperMeterialRadioSet == PaperMeterialRadioSet.GUANGMIAN)
                {
                    m_printListParamBV[mySect3] = 0;
                }
                else if (PrintInchParam.paperMeterialRadioSet == PaperMeterialRadioSet.RONGMAIN)
                {
                    m_printListParamBV[mySect3] = 1;
                }
            }
        }
        #endregion
    }

    #region 辅助类
    /// <summary>
    /// Holds one photo size and its material. It also owns the static settings that PrintListParam
    /// reads and writes.
    /// </summary>
    public class PrintInchParam
    {
        public PaperMeterial InchPaperMeterial
        {
            get
            {
                return this.m_paperMeterial;
            }
            set
            {
                this.m_paperMeterial = value;
            }
        }
        /// <summary>
        /// Starts at 0. GetPELVITIXParam rewrites its low four bits on every call, so the result
        /// never depends on an earlier call.
        /// </summary>
        private BitVector32 m_ParamSet = new BitVector32(0);
        public PhotoSize photosize;
        private PaperMeterial m_paperMeterial;
        private BitVector32.Section mySect1;
        private BitVector32.Section mySect2;
        private BitVector32.Section mySect3;
        private BitVector32.Section mySect4;
        /// <summary>
        /// These three statics are shared by all instances and are changed by PrintListParam's
        /// setter. The initial values are Fuji, correction on and GUANGMIAN.
        /// </summary>
        public static PaperType papertype = PaperType.Type_Fuji;
        public static bool bColorCorrection = true;
        public static PaperMeterialRadioSet paperMeterialRadioSet = PaperMeterialRadioSet.GUANGMIAN;
        public PrintInchParam(PaperMeterial meterialParam, PhotoSize size)
        {
            this.photosize = size;
            this.m_paperMeterial = meterialParam;
        }
        private void InitData()
        {
            mySect1 = BitVector32.CreateSection(1);
            mySect2 = BitVector32.CreateSection(1, mySect1);
            mySect3 = BitVector32.CreateSection(1, mySect2);
            mySect4 = BitVector32.CreateSection(1, mySect3);
        }
        /// <summary>
        /// Builds the flag word from the shared statics and this entry's material. For example,
        /// Fuji with correction on and HANYUAN gives 4 + 2 = 6, while Kodak with correction off and
        /// YESHENG gives 8 + 1 = 9.
        /// </summary>
        public int GetPELVITIXParam()
        {
            // The chained masks give 1, 2, 4 and 8 for texture, pearl white, colour correction and
            // paper type. This bit order is different from PrintListParam's sections.
            int texturemask = BitVector32.CreateMask();
            int pearlwhitemask = BitVector32.CreateMask(texturemask);
            int colorcorrectmask = BitVector32.CreateMask(pearlwhitemask);
            int papertypemask = BitVector32.CreateMask(colorcorrectmask);
            if (PrintInchParam.papertype == PaperType.Type_Kodak)
            {
                m_ParamSet[papertypemask] = true;
            }
            else
            {
                m_ParamSet[papertypemask] = false;
            }
            if (bColorCorrection)
            {
                m_ParamSet[colorcorrectmask] = true;
            }
            else
            {
                m_ParamSet[colorcorrectmask] = false;
            }
            // Exactly one of bits 0 and 1 is set. Any material other than HANYUAN, including
            // YESHENG, sets the texture bit.
            if (m_paperMeterial == PaperMeterial.HANYUAN)
            {
                m_ParamSet[pearlwhitemask] = true;
                m_ParamSet[texturemask] = false;
            }
            else
            {
                m_ParamSet[pearlwhitemask] = false;
                m_ParamSet[texturemask] = true;
            }
            return m_ParamSet.Data;
        }
    }
    #endregion
}
