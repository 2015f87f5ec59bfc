using System;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    /// <summary>
    /// Items panel of one day column: a grid of RowCount half-hour rows, each RowHeight pixels
    /// high, and ColumnCount equal columns for overlapping appointments. Items place themselves
    /// with Grid.Row/Column/RowSpan/ColumnSpan; a span past the last column is cut off by the grid.
    /// </summary>
    public class ScheduleGrid : Grid
    {
        /// <summary>
        /// The pixel height of one half-hour row; DayScheduleViewModel turns drop and click
        /// positions into rows with the same figure.
        /// </summary>
        public const double RowHeight = 24;

        public static readonly DependencyProperty RowCountProperty =
            DependencyProperty.Register(nameof(RowCount), typeof(int), typeof(ScheduleGrid),
                new PropertyMetadata(0, OnCountChanged));

        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.Register(nameof(ColumnCount), typeof(int), typeof(ScheduleGrid),
                new PropertyMetadata(1, OnCountChanged));

        public int RowCount
        {
            get => (int)GetValue(RowCountProperty);
            set => SetValue(RowCountProperty, value);
        }

        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }

        private static void OnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScheduleGrid)d).Rebuild();
        }

        private void Rebuild()
        {
            RowDefinitions.Clear();
            for (int i = 0; i < RowCount; i++)
            {
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(RowHeight) });
            }

            ColumnDefinitions.Clear();
            for (int i = 0; i < Math.Max(1, ColumnCount); i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition());
            }
        }
    }
}
