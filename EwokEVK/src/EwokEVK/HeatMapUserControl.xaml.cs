using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using API;
using SensorModel;

namespace EwokEVK
{
    /// <summary>
    /// Shows the model's heat-map colour of each ROI (SensorSystem.heatmap()).
    /// </summary>
    public partial class HeatMapUserControl : UserControl
    {
        private SensorSystem m_sensorSystem;

        public HeatMapUserControl()
        {
            InitializeComponent();
            m_sensorSystem = SensorSystem.GetSensorSystem();
        }

        /// <summary>
        /// start, stop and resume have nothing to do: the squares change only in displayData.
        /// </summary>
        public void start()
        {
        }

        public void stop()
        {
        }

        public void resume()
        {
        }

        /// <summary>
        /// Lays out one square per ROI of the current ROI mode, in a grid as wide as the square
        /// root of the ROI count, rounded up.
        /// </summary>
        public void refreshDisplay()
        {
            int roiCount = m_sensorSystem.rangeSettings().RoiCount;
            zones.Children.Clear();
            zones.Columns = (int)Math.Ceiling(Math.Sqrt(roiCount));
            for (int roi = 0; roi < roiCount; roi++)
            {
                zones.Children.Add(new Border() { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1) });
            }
        }

        /// <summary>
        /// The colours come from the model, which takes each frame itself (Heatmap.update), so
        /// rangeData is not read here.
        /// </summary>
        public void displayData(ref List<RangeData> rangeData)
        {
            Heatmap heatmap = m_sensorSystem.heatmap();
            for (int roi = 0; roi < zones.Children.Count; roi++)
            {
                ((Border)zones.Children[roi]).Background = new SolidColorBrush(heatmap.getRangeColour(roi));
            }
        }
    }
}
