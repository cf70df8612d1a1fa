/*
 * Keeps one rectangular ROI on a 16-wide SPAD grid as left, right, top and bottom edge values,
 * with top numerically above bottom. Every edge setter stores the value as uint and then calls
 * updateRoi(). updateRoi() rebuilds the SPADArray from the edges and fires the change delegate
 * with "ROI". The limit methods give each edge's allowed range, derived from the opposite edge
 * with a guard of 3 or from a configured bound, but the setters themselves do not enforce them.
 * The long constructor stores the per-edge bounds; the short one sets only the starting edges, so
 * the bound fields keep their inline values.
 */
using Utilities;
using static API.VL53L1_SERIAL_COMMS_DLL;
using SensorModel;

namespace API
{
    public class RoiParameter
    {
        /// <summary>
        /// Minimum gap kept between opposite edges by the limit methods, e.g. with right at 15 the
        /// left upper limit is 12.
        /// </summary>
        private const int cRoiguard = 3;
        /// <summary>
        /// Grid size used for the initial full 16 by 16 SPADArray.
        /// </summary>
        private const int cRoiWidth = 16;
        /// <summary>
        /// Highest edge index; updateRoi subtracts top from it to get the SPADArray's first
        /// argument.
        /// </summary>
        private const int cRoiUpperLimit = 15;
        private const int cRoiLowerLimit = 0;

        //delegate for OwnerChangeRefresh
        private SensorModel.DelegateStringArg notifyDataChange; // self changed, required notify host

        //keep defualt ROI left setting
        private readonly int cRoiLeftDfltMm;
        //defines the upper and lower bounds,
        //and wrap-around value for valid left values
        private readonly int cLeftUpperMaxMm = 15;
        private readonly int cLeftUpperDfltMm = 15;
        private readonly int cLeftUpperMinMm = 0;
        private readonly int cLeftLowerMaxMm = 15;
        /// <summary>
        /// Read by roiLeftLowerLimit as the lowest allowed left edge.
        /// </summary>
        private readonly int cLeftLowerDfltMm = 0;
        private readonly int cLeftLowerMinMm = 0;

        //keep defualt ROI right setting
        private readonly int cRoiRightDfltMm;
        //defines the upper and lower bounds,
        //and wrap-around value for valid right values
        private readonly int cRightUpperMaxMm = 15;
        /// <summary>
        /// Read by roiRightUpperLimit as the highest allowed right edge.
        /// </summary>
        private readonly int cRightUpperDfltMm = 15;
        private readonly int cRightUpperMinMm = 0;
        private readonly int cRightLowerMaxMm = 15;
        private readonly int cRightLowerDfltMm = 0;
        private readonly int cRightLowerMinMm = 0;


        //keep defualt ROI top setting
        private readonly int cRoiTopDfltMm;
        //defines the upper and lower bounds,
        //and wrap-around value for valid top values
        private readonly int cTopUpperMaxMm = 15;
        /// <summary>
        /// Read by roiTopUpperLimit as the highest allowed top edge.
        /// </summary>
        private readonly int cTopUpperDfltMm = 15;
        private readonly int cTopUpperMinMm = 0;
        private readonly int cTopLowerMaxMm = 15;
        private readonly int cTopLowerDfltMm = 0;
        private readonly int cTopLowerMinMm = 0;


        //keep defualt ROI bottom setting
        private readonly int cRoiBottomDfltMm;
        //defines the upper and lower bounds,
        //and wrap-around value for valid bottom values
        private readonly int cBottomUpperMaxMm = 15;
        private readonly int cBottomUpperDfltMm = 15;
        private readonly int cBottomUpperMinMm = 0;
        private readonly int cBottomLowerMaxMm = 15;
        /// <summary>
        /// Read by roiBottomLowerLimit as the lowest allowed bottom edge.
        /// </summary>
        private readonly int cBottomLowerDfltMm = 0;
        private readonly int cBottomLowerMinMm = 0;

        /// <summary>
        /// Edges are stored as uint, so every int passed in is cast, and ints read back are cast
        /// back.
        /// </summary>
        private VL53L1_ROI m_roi;

        //ROI represented in SPADs
        private SPADArray m_RoiSpads;

        /// <summary>
        /// Stores all 24 bound values, then starts the ROI at the four default edges.
        /// </summary>
        public RoiParameter(int roiLeftDfltMm,
                        int leftUpperMaxMm, int leftUpperDfltMm, int leftUpperMinMm,
                        int leftLowerMaxMm, int leftLowerDfltMm, int leftLowerMinMm,
                        int roiRightDfltMm,
                        int rightUpperMaxMm, int rightUpperDfltMm, int rightUpperMinMm,
                        int rightLowerMaxMm, int rightLowerDfltMm, int rightLowerMinMm,
                        int roiTopDfltMm,
                        int topUpperMaxMm, int topUpperDfltMm, int topUpperMinMm,
                        int topLowerMaxMm, int topLowerDfltMm, int topLowerMinMm,
                        int roiBottomDfltMm,
                        int bottomUpperMaxMm, int bottomUpperDfltMm, int bottomUpperMinMm,
                        int bottomLowerMaxMm, int bottomLowerDfltMm, int bottomLowerMinMm)
        {
            cRoiLeftDfltMm = roiLeftDfltMm;

            cLeftUpperMaxMm = leftUpperMaxMm;
            cLeftUpperDfltMm = leftUpperDfltMm;
            cLeftUpperMinMm = leftUpperMinMm;

            cLeftLowerMaxMm = leftLowerMaxMm;
            cLeftLowerDfltMm = leftLowerDfltMm;
            cLeftLowerMinMm = leftLowerMinMm;

            //keep defualt ROI right setting
            cRoiRightDfltMm = roiRightDfltMm;
            //defines the upper and lower bounds,
            cRightUpperMaxMm = rightUpperMaxMm;
            cRightUpperDfltMm = rightUpperDfltMm;
            cRightUpperMinMm = rightUpperMinMm;

            cRightLowerMaxMm = rightLowerMaxMm;
            cRightLowerDfltMm = rightLowerDfltMm;
            cRightLowerMinMm = rightLowerMinMm;

            //keep defualt ROI top setting
            cRoiTopDfltMm = roiTopDfltMm;
            //defines the upper and lower bounds,
            cTopUpperMaxMm = topUpperMaxMm;
            cTopUpperDfltMm = topUpperDfltMm;
            cTopUpperMinMm = topUpperMinMm;

            cTopLowerMaxMm = topLowerMaxMm;
            cTopLowerDfltMm = topLowerDfltMm;
            cTopLowerMinMm = topLowerMinMm;

            //keep defualt ROI bottom setting
            cRoiBottomDfltMm = roiBottomDfltMm;
            //defines the upper and lower bounds
            cBottomUpperMaxMm = bottomUpperMaxMm;
            cBottomUpperDfltMm = bottomUpperDfltMm;
            cBottomUpperMinMm = bottomUpperMinMm;

            cBottomLowerMaxMm = bottomLowerMaxMm;
            cBottomLowerDfltMm = bottomLowerDfltMm;
            cBottomLowerMinMm = bottomLowerMinMm;

            m_roi = new VL53L1_ROI();
            m_roi.left = (uint)cRoiLeftDfltMm;
            m_roi.top = (uint)cRoiTopDfltMm;
            m_roi.right = (uint)cRoiRightDfltMm;
            m_roi.bottom = (uint)cRoiBottomDfltMm;

            m_RoiSpads = new SPADArray(0, 0, cRoiWidth, cRoiWidth);

            // The delegate cannot be set yet inside a constructor, so this first updateRoi never
            // notifies.
            updateRoi();
        }
        /// <summary>
        /// Sets only the default edges; the bound fields keep their initializers because readonly
        /// field initializers run before the constructor body, e.g. roiTopUpperLimit() returns 15
        /// and roiLeftLowerLimit() returns 0.
        /// </summary>
        public RoiParameter(int roiLeftDfltMm,
                        int roiRightDfltMm,
                        int roiTopDfltMm,
                        int roiBottomDfltMm)
        {
            cRoiLeftDfltMm = roiLeftDfltMm;
            cRoiRightDfltMm = roiRightDfltMm;
            cRoiTopDfltMm = roiTopDfltMm;
            cRoiBottomDfltMm = roiBottomDfltMm;

            m_roi = new VL53L1_ROI();
            m_roi.left = (uint)cRoiLeftDfltMm;
            m_roi.top = (uint)cRoiTopDfltMm;
            m_roi.right = (uint)cRoiRightDfltMm;
            m_roi.bottom = (uint)cRoiBottomDfltMm;

            m_RoiSpads = new SPADArray(0, 0, cRoiWidth, cRoiWidth);

            updateRoi();
        }

        #region left

        public int RoiLeft
        {
            get
            {
                return (int)m_roi.left;
            }
            set
            {
                // No range check is made; the unchecked cast turns -1 into 4294967295, which
                // updateRoi then uses.
                m_roi.left = (uint)value;
                updateRoi();
            }
        }
        /// <summary>
        /// Derived from the current right edge, e.g. right 11 gives 8, so it shifts whenever right
        /// changes.
        /// </summary>
        public int roiLeftUpperLimit()
        {
            return (int)m_roi.right - cRoiguard;
        }
        public int roiLeftLowerLimit()
        {
            return cLeftLowerDfltMm;
        }
        public void setRoiLeft(int roiLeft)
        {
            m_roi.left = (uint)roiLeft;
            updateRoi();
        }
        public int getRoiLeft() { return (int)m_roi.left; }
        #endregion left

        #region top
        public int RoiTop
        {
            get
            {
                return (int)m_roi.top;
            }
            set
            {
                m_roi.top = (uint)value;
                updateRoi();
            }
        }
        public int roiTopUpperLimit()
        {
            return cTopUpperDfltMm;
        }
        /// <summary>
        /// E.g. bottom 3 gives 3 + 3 = 6, so top stays at least three above bottom.
        /// </summary>
        public int roiTopLowerLimit()
        {
            return (int)m_roi.bottom + cRoiguard;
        }
        public void setRoiTop(int roiTop)
        {
            m_roi.top = (uint)roiTop;
            updateRoi();
        }
        public int getRoiTop() { return (int)m_roi.top; }
        #endregion top

        #region right

        public int RoiRight
        {
            get
            {
                return (int)m_roi.right;
            }
            set
            {
                m_roi.right = (uint)value;
                updateRoi();
            }
        }
        public int roiRightUpperLimit()
        {
            return cRightUpperDfltMm;
        }
        /// <summary>
        /// E.g. left 4 gives 7 as the lowest right edge.
        /// </summary>
        public int roiRightLowerLimit()
        {
            return (int)m_roi.left + cRoiguard;
        }
        public void setRoiRight(int roiRight)
        {
            m_roi.right = (uint)roiRight;
            updateRoi();
        }
        public int getRoiRight() { return (int)m_roi.right; }
        #endregion right

        #region bottom

        public int RoiBottom
        {
            get
            {
                return (int)m_roi.bottom;
            }
            set
            {
                m_roi.bottom = (uint)value;
                updateRoi();
            }
        }
        /// <summary>
        /// E.g. top 12 gives 9 as the highest bottom edge.
        /// </summary>
        public int roiBottomUpperLimit()
        {
            return (int)m_roi.top - cRoiguard;
        }
        public int roiBottomLowerLimit()
        {
            return cBottomLowerDfltMm;
        }
        public void setRoiBottom(int roiBottom)
        {
            m_roi.bottom =(uint) roiBottom;
            updateRoi();
        }
        public int getRoiBottom()
        {
            return (int)m_roi.bottom;
        }
        #endregion bottom

        /// <summary>
        /// Replacing the region leaves m_roi untouched and sends no notification; the next edge
        /// change rebuilds the region from the edges and drops this value.
        /// </summary>
        public SPADArray RoiSpads
        {
            get
            {
                return m_RoiSpads;
            }
            set
            {
                m_RoiSpads = value;
            }
        }

        public void setRoiSpads(SPADArray roiSpads)
        {
            m_RoiSpads = roiSpads;
        }
        public SPADArray getRoiSpads()
        {
            return m_RoiSpads;
        }
        /// <summary>
        /// With left 4, right 11, top 12 and bottom 3, this builds SPADArray(15 - 12 = 3, 4, 8,
        /// 10). The differences are taken in uint before the int cast, so right 3 with left 5 wraps
        /// to -2 and gives a width of -1.
        /// </summary>
        public void updateRoi()
        {
            m_RoiSpads = new SPADArray((cRoiUpperLimit - (int)m_roi.top), (int)m_roi.left,
                                       (int)(m_roi.right - m_roi.left) + 1,
                                       (int)(m_roi.top - m_roi.bottom) + 1);

            // Runs after every rebuild, including the ones from the constructors.
            if (notifyDataChange != null)
            {
                notifyDataChange("ROI");
            }
        }

        public VL53L1_ROI Roi
        {
            get
            {
                return m_roi;
            }
        }
        /// <summary>
        /// Replaces any earlier delegate; passing null turns notification off.
        /// </summary>
        public void setNotifyDataChange(SensorModel.DelegateStringArg notifyChangeDelegate)
        {
            //remebmer to notify all change.
            notifyDataChange = notifyChangeDelegate;
        }
    }
}
