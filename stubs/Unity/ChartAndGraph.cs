// Stand-in for the ChartAndGraph asset package: charts keep their categories, points and values
// as set, and an operation on a category or group the chart lacks throws, as the real one does.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChartAndGraph
{
    public enum AxisFormat { Time, Date, DateTime }

    public class ChartDivisionInfo
    {
        public int Total;
    }

    public class HorizontalAxis : MonoBehaviour
    {
        public AxisFormat Format;
        public ChartDivisionInfo SubDivisions = new ChartDivisionInfo();
    }

    public static class ChartDateUtility
    {
        public static double DateToValue(DateTime dateTime) { return dateTime.Ticks / (double)TimeSpan.TicksPerSecond; }
        public static double TimeSpanToValue(TimeSpan timeSpan) { return timeSpan.TotalSeconds; }
    }

    public class GraphData
    {
        private readonly List<KeyValuePair<string, List<KeyValuePair<DateTime, double>>>> categories =
            new List<KeyValuePair<string, List<KeyValuePair<DateTime, double>>>>();

        public bool AutomaticHorizontalView = true, AutomaticVerticallView = true;
        public double HorizontalViewOrigin, HorizontalViewSize, VerticalViewOrigin, VerticalViewSize;

        /// <summary>
        /// StartBatch and EndBatch do nothing in this stub, unlike ChartAndGraph, where changes
        /// made between them are applied to the chart at EndBatch.
        /// </summary>
        public void StartBatch() { }
        public void EndBatch() { }

        private List<KeyValuePair<DateTime, double>> Points(string category, bool remove = false)
        {
            lock (categories)
            {
                int index = categories.FindIndex(c => c.Key == category);
                if (index < 0) throw new ArgumentException("Invalid category name: " + category);
                List<KeyValuePair<DateTime, double>> points = categories[index].Value;
                if (remove) categories.RemoveAt(index);
                return points;
            }
        }

        public void AddCategory(string category)
        {
            lock (categories) categories.Add(new KeyValuePair<string, List<KeyValuePair<DateTime, double>>>(category, new List<KeyValuePair<DateTime, double>>()));
        }

        public void RemoveCategory(string category) { Points(category, true); }

        public void RenameCategory(string prevName, string newName)
        {
            lock (categories)
            {
                List<KeyValuePair<DateTime, double>> points = Points(prevName);
                int index = categories.FindIndex(c => c.Key == prevName);
                categories[index] = new KeyValuePair<string, List<KeyValuePair<DateTime, double>>>(newName, points);
            }
        }

        public void ClearCategory(string category)
        {
            List<KeyValuePair<DateTime, double>> points = Points(category);
            lock (points) points.Clear();
        }

        public void AddPointToCategory(string category, DateTime x, double y)
        {
            List<KeyValuePair<DateTime, double>> points = Points(category);
            lock (points) points.Add(new KeyValuePair<DateTime, double>(x, y));
        }

        /// <summary>Each category with a copy of its points, in order.</summary>
        public List<KeyValuePair<string, List<KeyValuePair<DateTime, double>>>> Categories
        {
            get
            {
                lock (categories)
                {
                    return categories.Select(c =>
                    {
                        lock (c.Value) return new KeyValuePair<string, List<KeyValuePair<DateTime, double>>>(c.Key, c.Value.ToList());
                    }).ToList();
                }
            }
        }
    }

    public class BarData
    {
        private readonly List<string> categories = new List<string>();
        private readonly List<string> groups = new List<string>();
        private readonly Dictionary<string, double> values = new Dictionary<string, double>();

        public bool AutomaticMinValue = true, AutomaticMaxValue = true;
        public double MinValue, MaxValue;

        /// <summary>
        /// As in GraphData, batching does nothing here.
        /// </summary>
        public void StartBatch() { }
        public void EndBatch() { }

        public void AddGroup(string group) { lock (values) groups.Add(group); }
        /// <summary>
        /// The material is ignored in this stub, unlike ChartAndGraph, which gives the category's
        /// bars that material.
        /// </summary>
        public void AddCategory(string category, Material material) { lock (values) categories.Add(category); }

        public void ClearCategories()
        {
            lock (values)
            {
                categories.Clear();
                values.Clear();
            }
        }

        public void SetValue(string category, string group, double amount)
        {
            lock (values)
            {
                if (!categories.Contains(category) || !groups.Contains(group)) throw new ArgumentException("Invalid category or group: " + category + " " + group);
                values[category + "/" + group] = amount;
            }
        }

        /// <summary>Each category with its value in each group, in order.</summary>
        public List<KeyValuePair<string, double[]>> Values
        {
            get
            {
                lock (values)
                {
                    return categories.Select(c => new KeyValuePair<string, double[]>(c, groups.Select(g =>
                    {
                        double v;
                        return values.TryGetValue(c + "/" + g, out v) ? v : 0;
                    }).ToArray())).ToList();
                }
            }
        }
    }

    public class GraphChart : MonoBehaviour
    {
        public GraphData DataSource = new GraphData();
    }

    public class BarChart : MonoBehaviour
    {
        public BarData DataSource = new BarData();
    }
}
