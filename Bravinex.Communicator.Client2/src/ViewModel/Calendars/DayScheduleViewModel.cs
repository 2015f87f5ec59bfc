/*
 * Lays out one day as 48 half-hour rows and accepts appointments dragged onto it. It moves them
 * during the drag and re-runs the column layout for this day and for any day they came from. Rows
 * are 24 pixels high, so drops and double clicks map a pixel offset to a row by dividing by 24,
 * then to minutes by multiplying by 30. A drop raises AppointmentDateTimeChanged with the new
 * start, and a double click on empty space publishes a one-hour creation request through the event
 * aggregator.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars.Controls;
using Bravinex.Communicator.Common.Tools;
using static Bravinex.Communicator.Infrastructure.Events.CalendarEvents;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class DayScheduleViewModel : DayViewModel<ApointmentOnWeekCalendarViewModel>, GongSolutions.Wpf.DragDrop.IDropTarget
    {
        public event EventHandler<DateChangedEventsArgs> AppointmentDateTimeChanged;

        public DayScheduleViewModel(IEventAggregator eventAggregator, DateTime date, TimeSpan workingHoursFrom, TimeSpan workingHoursTo) : base(date, eventAggregator, true, false)
        {
            RowCount = 48; // 30*48 = 24h
            ColumnCount = 1;
        }

        private int columnCount;

        public int ColumnCount
        {
            get => columnCount;
            set => SetProperty(ref columnCount, value);
        }

        private int rowCount;

        public int RowCount
        {
            get => rowCount;
            set => SetProperty(ref rowCount, value);
        }

        /// <summary>
        /// Called repeatedly while dragging: an editable appointment is moved to the hovered row as
        /// a preview, and anything else is refused.
        /// </summary>
        public void DragOver(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            int mousePositionY = GetRowFromDropInfo(dropInfo);

            if (dropInfo.Data is ApointmentOnWeekCalendarViewModel appointment && appointment.Model.IsEditable)
            {
                MoveAppointment(appointment, mousePositionY);
                dropInfo.DropTargetAdorner = GongSolutions.Wpf.DragDrop.DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        public void Drop(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            int mousePositionY = GetRowFromDropInfo(dropInfo);
            if (dropInfo.Data is ApointmentOnWeekCalendarViewModel appointment && appointment.Model.IsEditable)
            {
                MoveAppointment(appointment, mousePositionY);
                // Converts the row to a start time: row 10 is 10 * 30 = 300 minutes, so 05:00 on
                // this day.
                var newDate = Date + TimeSpan.FromMinutes(mousePositionY * 30);

                AppointmentDateTimeChanged?.Invoke(this, new DateChangedEventsArgs(appointment.Model, newDate));
            }
        }

        public void FixChildOverlaping()
        {
            // Works on clones sorted by start, so the arranger can reset and assign X and width
            // without touching the live items until the results are ready.
            List<ApointmentOnWeekCalendarViewModel> fixedViewModels =
                new List<ApointmentOnWeekCalendarViewModel>(Apointments.OrderBy(a => a.TimeRange.From).Select(a => a.Clone()));

            foreach (ApointmentOnWeekCalendarViewModel vm in fixedViewModels)
            {
                vm.MoveToX(0);
                vm.SetWidth(1);
            }

            Controls.AppointmentArranger.FixChildOverlaping(fixedViewModels, out int columnCount);
            int j = 0;

            ColumnCount = columnCount;

            // Sorted the same way as the clones, so the j-th original receives the rectangle
            // computed for its own clone.
            foreach (var child in Apointments.OrderBy(a => a.TimeRange.From))
            {
                child.SetParent(this);
                child.Rectangle = fixedViewModels.ElementAt(j).Rectangle;
                j++;
            }
        }

        private int GetRowFromDropInfo(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            // Uses the top edge of the dragged item, not the pointer: a drop at Y 250, grabbed 10
            // pixels below the item's top, gives (250 - 10) / 24 = row 10. The cast truncates the
            // difference, then integer division applies.
            return (int)(dropInfo.DropPosition.Y - dropInfo.DragInfo.PositionInDraggedItem.Y) / 24;
        }

        private void MoveAppointment(ApointmentOnWeekCalendarViewModel appointment, int positionY)
        {
            bool changed = false;
            // An appointment arriving from another day is detached there, that day is laid out
            // again, and the appointment is attached here.
            if (appointment.Parent is DayScheduleViewModel oldParent)
            {
                if (oldParent != this)
                {
                    oldParent.RemoveAppointment(appointment);
                    oldParent.FixChildOverlaping();
                    this.AddAppointment(appointment);
                    changed = true;
                }
            }

            if (appointment.Rectangle.Y != positionY)
            {
                appointment.MoveToY(positionY);
                changed = true;
            }

            // Layout is re-run only when the day or the row actually changed, which keeps repeated
            // DragOver calls cheap.
            if (changed)
            {
                FixChildOverlaping();
            }
        }

        public void OnDoubleClickedOnEmptyTimePocket(double mouseY)
        {
            // Integer division picks the row before scaling: a mouseY of 100 gives 100 / 24 = 4
            // rows, or 120 minutes, so the request covers 02:00 to 03:00.
            int minutesTemp = (int)mouseY / 24 * 30;
            minutesTemp -= minutesTemp % 30;
            var from = Date.AddMinutes(minutesTemp);
            var to = from.AddHours(1);
            var dateTimeRange = new DateTimeRange(from, to);
            eventAggregator.GetEvent<UserRequestedCreateEvent>().Publish(dateTimeRange);
        }
    }
}
