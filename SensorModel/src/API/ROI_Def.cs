/*
 * Builds and caches lists of rectangular regions on the sensor's 16x16 SPAD array, each given by
 * left, bottom, right and top coordinates between 0 and 15. Both getRoiList overloads share one
 * cached list and one preset marker. The RoiMode overload rebuilds the 100-entry grid on every
 * Roi10x10 request. The CustomPreset overload rebuilds only when the requested preset differs from
 * the marker. Each build assigns a new List and then records the preset, so after any build the
 * marker names the layout the list holds. Callers receive the cached list object itself, not a
 * copy, and before any build that object is the empty list made by the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static API.VL53L1_SERIAL_COMMS_DLL;


namespace API
{
    /// <summary>
    /// Class defines ROI sets used by the API functions.
    /// 
    /// ROI's are defined in terms of the left, bottom, right and top
    /// SPAD coordinates (0 to 15) of the device's 16x16 SPAD array.
    /// 
    /// A list is built when a preset is requested and kept until
    /// a different preset is requested.
    /// </summary>
    public static class ROI_Def
    {
        /// <summary>
        /// Names the preset whose layout m_roiList currently holds; it starts at None to match the
        /// empty initial list. It is assigned only after a list has been filled, and the
        /// CustomPreset overload compares against it to skip rebuilding; CustomRoiPreset exposes it
        /// read-only.
        /// </summary>
        private static CustomPreset m_customPreset = CustomPreset.None;

        /// <summary>
        /// this will hold the customise ROI list
        /// </summary>
        private static List<VL53L1_ROI> m_roiList;

        /// <summary>
        /// static class initiailsier
        /// </summary>
        static ROI_Def()
        {
            // Creating the empty list here means either getRoiList overload returns an empty,
            // non-null list if called before any preset has been built, for example
            // getRoiList(CustomPreset.None) on first use.
            try
            {
                //by default the custom ROI list is empty
                m_roiList = new List<VL53L1_ROI>();
                
            }
            catch (Exception err)
            {
                // Rethrows as a plain Exception whose message has the form "name:message", with
                // the name taken from Utilities.Utility.methodName(); only the caught exception's
                // text is carried into the new one.
                throw new Exception(string.Format("{0}:{1}",
                              Utilities.Utility.methodName(),
                              err.Message));
            }
        }

        /// <summary>
        /// gets an ROI list configured per the preset 'roiMode' supplied.
        /// </summary>
        /// <param name="roiMode">preset ROI mode</param>
        public static List<VL53L1_ROI> getRoiList(RoiMode roiMode)
        {
            // Only Roi10x10 is handled here; for any other RoiMode value the method skips this
            // block and returns whatever list was last built by either overload (or the empty
            // initial list), leaving the marker unchanged. Unlike the CustomPreset overload, this
            // branch does not compare with m_customPreset, so it rebuilds all 100 entries on every
            // call, even when the 10x10 list is already cached.
            if (roiMode == RoiMode.Roi10x10)
            {
                // A new List is assigned rather than clearing the old one, so a list handed out
                // earlier keeps its contents and only later calls see the new object. Entries are
                // added row by row: entry k (counting from 0) has left = 1 + k % 10 and bottom = 1
                // + k / 10, with right = left + 3 and top = bottom + 3; for example k = 23 gives
                // left 4, bottom 3, right 7, top 6.
                m_roiList = new List<VL53L1_ROI>();
                // First row spans bottom 1 to top 4, with the window sliding one SPAD to the right
                // per entry from columns 1–4 up to 10–13, so neighbouring entries share three of
                // their four column coordinates.
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 1, right = 4, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 1, right = 5, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 1, right = 6, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 1, right = 7, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 1, right = 8, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 1, right = 9, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 1, right = 10, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 1, right = 11, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 1, right = 12, top = 4 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 1, right = 13, top = 4 });
                // Second row: bottom steps up by one to 2 and left resets to 1, and each of the
                // ten rows repeats the same ten-step column sweep.
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 2, right = 4, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 2, right = 5, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 2, right = 6, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 2, right = 7, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 2, right = 8, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 2, right = 9, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 2, right = 10, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 2, right = 11, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 2, right = 12, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 2, right = 13, top = 5 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 3, right = 4, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 3, right = 5, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 3, right = 6, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 3, right = 7, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 3, right = 8, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 3, right = 9, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 3, right = 10, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 3, right = 11, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 3, right = 12, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 3, right = 13, top = 6 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 4, right = 4, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 4, right = 5, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 4, right = 6, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 4, right = 7, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 4, right = 8, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 4, right = 9, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 4, right = 10, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 4, right = 11, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 4, right = 12, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 4, right = 13, top = 7 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 5, right = 4, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 5, right = 5, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 5, right = 6, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 5, right = 7, top = 8 });
                // Middle of the grid: entry 44 (k = 44 gives k % 10 = 4 and k / 10 = 4) is left 5,
                // bottom 5, right 8, top 8.
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 5, right = 8, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 5, right = 9, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 5, right = 10, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 5, right = 11, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 5, right = 12, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 5, right = 13, top = 8 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 6, right = 4, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 6, right = 5, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 6, right = 6, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 6, right = 7, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 6, right = 8, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 6, right = 9, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 6, right = 10, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 6, right = 11, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 6, right = 12, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 6, right = 13, top = 9 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 7, right = 4, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 7, right = 5, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 7, right = 6, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 7, right = 7, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 7, right = 8, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 7, right = 9, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 7, right = 10, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 7, right = 11, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 7, right = 12, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 7, right = 13, top = 10 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 8, right = 4, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 8, right = 5, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 8, right = 6, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 8, right = 7, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 8, right = 8, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 8, right = 9, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 8, right = 10, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 8, right = 11, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 8, right = 12, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 8, right = 13, top = 11 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 9, right = 4, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 9, right = 5, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 9, right = 6, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 9, right = 7, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 9, right = 8, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 9, right = 9, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 9, right = 10, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 9, right = 11, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 9, right = 12, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 9, right = 13, top = 12 });
                m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 10, right = 4, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 10, right = 5, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 10, right = 6, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 10, right = 7, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 10, right = 8, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 10, right = 9, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 10, right = 10, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 10, right = 11, top = 13 });
                m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 10, right = 12, top = 13 });
                // The last entry reaches right 13 and top 13, and the first starts at left 1 and
                // bottom 1, so across this whole grid the coordinates 0, 14 and 15 are never used
                // on either axis.
                m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 10, right = 13, top = 13 });

                // Recording Roi10X10 lets a later getRoiList(CustomPreset.Roi10X10) call return
                // this same list without rebuilding it, while a request for any other CustomPreset
                // replaces it.
                m_customPreset = CustomPreset.Roi10X10;

            }
            // Returns the shared cached object itself; a caller that adds or removes entries
            // changes what later callers of either overload receive until the next rebuild assigns
            // a new list.
            return m_roiList;
        }

        /// <summary>
        /// gets an 'roiList' configured to be equivalent to the preset, 'customPreset' supplied.
        /// </summary>
        /// <param name="customPreset">ROI preset list id</param>
        public static List<VL53L1_ROI> getRoiList(CustomPreset customPreset)
        {
            // Caching step: when the requested preset equals the one already built, the stored
            // list is returned untouched, so repeated calls hand back the same object.
            // CustomPreset.None matches none of the branches below, so asking for None when
            // another preset is cached leaves both list and marker as they were and returns the
            // last built list.
            if (customPreset != m_customPreset)
            {
                // Builds the same 100 entries, in the same order, as the Roi10x10 branch of the
                // RoiMode overload, so both routes produce identical layouts and share the
                // Roi10X10 marker.
                if (customPreset == CustomPreset.Roi10X10)
                {
                    // Same row-major sweep as the other overload: entry k has left = 1 + k % 10
                    // and bottom = 1 + k / 10 and spans three more coordinates on each axis, so
                    // entry 99 is left 10, bottom 10, right 13, top 13.
                    m_roiList = new List<VL53L1_ROI>();
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 1, right = 4, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 1, right = 5, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 1, right = 6, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 1, right = 7, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 1, right = 8, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 1, right = 9, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 1, right = 10, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 1, right = 11, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 1, right = 12, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 1, right = 13, top = 4 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 2, right = 4, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 2, right = 5, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 2, right = 6, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 2, right = 7, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 2, right = 8, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 2, right = 9, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 2, right = 10, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 2, right = 11, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 2, right = 12, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 2, right = 13, top = 5 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 3, right = 4, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 3, right = 5, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 3, right = 6, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 3, right = 7, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 3, right = 8, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 3, right = 9, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 3, right = 10, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 3, right = 11, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 3, right = 12, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 3, right = 13, top = 6 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 4, right = 4, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 4, right = 5, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 4, right = 6, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 4, right = 7, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 4, right = 8, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 4, right = 9, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 4, right = 10, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 4, right = 11, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 4, right = 12, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 4, right = 13, top = 7 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 5, right = 4, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 5, right = 5, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 5, right = 6, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 5, right = 7, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 5, right = 8, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 5, right = 9, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 5, right = 10, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 5, right = 11, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 5, right = 12, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 5, right = 13, top = 8 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 6, right = 4, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 6, right = 5, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 6, right = 6, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 6, right = 7, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 6, right = 8, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 6, right = 9, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 6, right = 10, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 6, right = 11, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 6, right = 12, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 6, right = 13, top = 9 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 7, right = 4, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 7, right = 5, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 7, right = 6, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 7, right = 7, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 7, right = 8, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 7, right = 9, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 7, right = 10, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 7, right = 11, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 7, right = 12, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 7, right = 13, top = 10 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 8, right = 4, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 8, right = 5, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 8, right = 6, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 8, right = 7, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 8, right = 8, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 8, right = 9, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 8, right = 10, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 8, right = 11, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 8, right = 12, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 8, right = 13, top = 11 });
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 9, right = 4, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 9, right = 5, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 9, right = 6, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 9, right = 7, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 9, right = 8, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 9, right = 9, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 9, right = 10, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 9, right = 11, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 9, right = 12, top = 12 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 9, right = 13, top = 12 });
                    // Final row: bottom 10 and top 13, the highest rows this preset reaches.
                    m_roiList.Add(new VL53L1_ROI() { left = 1, bottom = 10, right = 4, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 2, bottom = 10, right = 5, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 3, bottom = 10, right = 6, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 4, bottom = 10, right = 7, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 10, right = 8, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 6, bottom = 10, right = 9, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 7, bottom = 10, right = 10, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 8, bottom = 10, right = 11, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 9, bottom = 10, right = 12, top = 13 });
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 10, right = 13, top = 13 });

                    // Setting the marker only after the list is filled keeps the marker and the
                    // list describing the same preset.
                    m_customPreset = CustomPreset.Roi10X10;

                }
                else if (customPreset == CustomPreset.Roi3X3)
                {
                    // Nine tiles that together span 0 to 15 on both axes with no shared
                    // coordinate: columns 0–4, 5–9 and 10–15, and rows 0–4, 5–10 and 11–15.
                    // Because 16 positions do not split into three equal parts, the last column
                    // has right − left = 5 against 4 for the other two, and the middle row
                    // likewise has top − bottom = 5. Entries are added in order of increasing
                    // bottom, then increasing left, matching the numbers in the trailing comments.
                    m_roiList = new List<VL53L1_ROI>();
                    //Roi numbers          l  b  r  t
                    m_roiList.Add(new VL53L1_ROI() { left = 0, bottom = 0, right = 4, top = 4 });    // 1
                    // Starts at column 5, directly after the first tile's right edge of 4, so
                    // neighbouring tiles in a row touch without overlapping.
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 0, right = 9, top = 4 });   // 2
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 0, right = 15, top = 4 });   // 3
                    // Second row begins at bottom 5, one past the first row's top of 4, and
                    // extends to top 10.
                    m_roiList.Add(new VL53L1_ROI() { left = 0, bottom = 5, right = 4, top = 10 });    // 4 
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 5, right = 9, top = 10 });    // 5
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 5, right = 15, top = 10 });   // 6
                    // Third row runs from bottom 11, one past the middle row's top of 10, to top
                    // 15, the last coordinate of the array.
                    m_roiList.Add(new VL53L1_ROI() { left = 0, bottom = 11, right = 4, top = 15 });   // 7
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 11, right = 9, top = 15 });    // 8
                    m_roiList.Add(new VL53L1_ROI() { left = 10, bottom = 11, right = 15, top = 15 });   // 9

                    // Marker now says Roi3X3, so repeated Roi3X3 requests return this list until a
                    // different preset is requested.
                    m_customPreset = CustomPreset.Roi3X3;
                }
                else if (customPreset == CustomPreset.Roi5)
                {
                    // Five regions added in the order 2, 4, 6, 8, 5, so the central region ends up
                    // at index 4 of the returned list. These boxes are not copies of the Roi3X3
                    // tiles: the centre spans 5–10 on both axes, regions 2 and 8 use the same
                    // columns 5–10, and regions 4 and 6 use the same rows 5–10, so each outer
                    // region touches one side of the centre without overlapping it. The four
                    // corner areas, such as columns 0–4 with rows 0–4, belong to no region.
                    m_roiList = new List<VL53L1_ROI>();
                    //Roi numbers          l  b  r  t
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 0, right = 10, top = 4 });   // 2
                    // Region 4 covers columns 0–4 and the centre's rows 5–10, ending just before
                    // the centre's left edge at 5.
                    m_roiList.Add(new VL53L1_ROI() { left = 0, bottom = 5, right = 4, top = 10 });    // 4 
                    // Region 6 starts at column 11, one past the centre's right edge of 10, and
                    // runs to the array edge at 15, so it is one column narrower than the Roi3X3
                    // tile 6 that starts at 10.
                    m_roiList.Add(new VL53L1_ROI() { left = 11, bottom = 5, right = 15, top = 10 });   // 6
                    // Region 8 uses the same columns 5–10 as region 2 and the centre, but rows
                    // 11–15, starting one past the centre's top of 10.
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 11, right = 10, top = 15 });  // 8
                    // The centre region has right − left = 5 and top − bottom = 5, and is the only
                    // region here that touches all four others.
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 5, right = 10, top = 10 });    // 5

                    // Marker now says Roi5, so repeated Roi5 requests return this five-entry list
                    // without rebuilding it.
                    m_customPreset = CustomPreset.Roi5;
                }
                else if (customPreset == CustomPreset.Roi5X)
                {
                    // Four corner squares, each with right − left = 4 and top − bottom = 4, plus
                    // the same 5–10 centre as Roi5; they are added in the order 1, 7, 3, 9, 5, so
                    // the centre again sits at index 4. Each corner meets the centre only at a
                    // diagonal, and the strips between them, such as columns 5–10 with rows 0–4,
                    // belong to no region.
                    m_roiList = new List<VL53L1_ROI>();
                    //Roi numbers          l  b  r  t
                    m_roiList.Add(new VL53L1_ROI() { left = 0, bottom = 0, right = 4, top = 4 });   // 1
                    // Region 7 keeps region 1's columns 0–4 but uses rows 11–15, so both left-hand
                    // corners are listed before the right-hand ones.
                    m_roiList.Add(new VL53L1_ROI() { left = 0, bottom = 11, right = 4, top = 15 });    // 7 
                    // Region 3 covers columns 11–15, starting one past the centre's right edge of
                    // 10, like the Roi5 side region rather than the Roi3X3 column that starts at
                    // 10.
                    m_roiList.Add(new VL53L1_ROI() { left = 11, bottom = 0, right = 15, top = 4 });   // 3
                    // Region 9 combines region 3's columns 11–15 with region 7's rows 11–15.
                    m_roiList.Add(new VL53L1_ROI() { left = 11, bottom = 11, right = 15, top = 15 });  // 9
                    // The centre comes last, after all four corners.
                    m_roiList.Add(new VL53L1_ROI() { left = 5, bottom = 5, right = 10, top = 10 });    // 5

                    // Marker now says Roi5X; a later Roi5 or Roi3X3 request differs from it and
                    // therefore rebuilds.
                    m_customPreset = CustomPreset.Roi5X;
                }
            }
            // Returns the cached list, either just rebuilt or reused unchanged; when no branch
            // ran, this is the same object returned by the previous call of either overload.
            return m_roiList;
        }

        /// <summary>
        /// The current ROI list preset
        /// </summary>
        public static CustomPreset CustomRoiPreset { get { return m_customPreset; } }
        /// <summary>
        /// List of customised preset ROI's
        /// 
        /// - None : no preset list has been built yet
        /// - Roi3X3 : 3X3 grid of ROI's
        /// - Roi10X10 : 10X10 grid of overlapping ROI's
        /// - Roi5 : 4 edge centre ROI's and single central ROI
        /// - Roi5X : 4 corner ROI's and single central ROI
        /// </summary>
        public enum CustomPreset
        {
            /// <summary>
            /// no preset list has been built yet
            /// </summary>
            None,
            /// <summary>
            /// 3X3 grid of ROI's ; 
            /// --------------------
            /// |  1  2  3   |   
            /// |  4  5  6   |  
            /// |  7  8  9   |  
            /// ---------------------
            /// </summary>
            Roi3X3,
            /// <summary>
            /// 10x10 grid of overlapping 4x4 SPAD ROI's, each stepped by one SPAD,
            /// with left and bottom running from 1 to 10
            /// </summary>
            Roi10X10,
            /// <summary>
            /// 4 edge centre ROI's and single central ROI ; 
            /// --------------------
            /// |  -  2  -   |   
            /// |  4  5  6   |  
            /// |  -  8  -   |  
            /// ---------------------
            /// </summary>
            Roi5,
            /// <summary>
            /// 4 corner ROI's and single central ROI ; 
            /// --------------------
            /// |  1  -  3   |   
            /// |  -  5  -   |  
            /// |  7  -  9   |  
            /// ---------------------
            /// </summary>
            Roi5X
        };
    }
}
