/*
 * Chart data for the dashboard. The pie model is a list of labelled, colored slices, and the
 * series model is a list of shared labels plus one or more datasets of string values. Every list
 * is created empty in a constructor, so callers only need to add items. GroupedData carries one
 * date label with its count.
 */
using Bravinex.Communicator.Common.SharedModel;
using System.Collections.Generic;

namespace Bravinex.Communicator.Management.Models
{
    /// <summary>
    /// The start page's figures: the users by state and the messages per day.
    /// </summary>
    public class DashboardModel
    {
        public PieChartModel Users { get; set; } = new PieChartModel();
        public ChartModel Messages { get; set; } = new ChartModel();
    }

    /// <summary>
    /// Lower-case member names are kept as they stand. Fill and stroke colors have defaults that
    /// can be overridden per dataset. The point colors are const, so they are static members of the
    /// type rather than per-instance values.
    /// </summary>
    public class DtatsetModel
    {
        public string fillColor { get; set; } = "#3498db";
        public string strokeColor { get; set; } = "#2980b9";
        public string label { get; set; }
        public const string pointColor = "rgba(220,220,220,1)";
        public const string pointStrokeColor = "#fff";
        public const string pointHighlightFill = "#fff";
        public const string pointHighlightStroke = "rgba(151,187,205,1)";

        public List<string> data { get; set; }

        public DtatsetModel(string label)
        {
            this.label = label;
            this.data = new List<string>();
        }
    }

    public class PieChartData
    {
        public int value { get; set; }
        public string color { get; set; }
        public string highlight { get; set; }
        public string label { get; set; }

        public PieChartData(string label, int value, string color, string highlight)
        {
            this.label = label;
            this.value = value;
            this.color = color;
            this.highlight = highlight;
        }
    }

    public class PieChartModel
    {
        public List<PieChartData> Data { get; set; }

        public PieChartModel()
        {
            Data = new List<PieChartData>();
        }
    }

    public class ChartModel
    {
        /// <summary>
        /// labels and each dataset's data are separate lists, and nothing here keeps their lengths
        /// equal.
        /// </summary>
        public List<string> labels { get; set; }
        public List<DtatsetModel> datasets { get; set; }

        public ChartModel()
        {
            labels = new List<string>();
            datasets = new List<DtatsetModel>();
        }
    }

    public class GroupedData
    {
        public GroupedData()
        {
        }

        public string DateText { get; set; }
        public int Count { get; set; }
    }
}
