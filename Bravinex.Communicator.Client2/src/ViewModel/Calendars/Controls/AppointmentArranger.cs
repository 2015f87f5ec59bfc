/*
 * Lays out a day's appointments in columns so that overlapping ones never share a column.
 * FixChildOverlaping resets every appointment to column 0 with width 1. It then places them in
 * start order with Allocate and widens each one with MaximizeWidth, and reports the final column
 * count. The static columnCount carries that count from placement to widening and is reset at the
 * start of each call.
 */
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Controls
{
    public class AppointmentArranger
    {
        /// <summary>
        /// The rows of a day's grid; the columns in use, not this, limit a widened appointment.
        /// </summary>
        private static int rowCount = 48;

        /// <summary>
        /// Columns used by the current layout: starts at 1, grows by one each time Allocate opens a
        /// column, and is the right limit for MaximizeWidth.
        /// </summary>
        private static int columnCount;

        /// <summary>
        /// Documentation here 
        /// http://stackoverflow.com/questions/9334713/calendar-appointment-overlap-algorithm-to-adjust-the-width
        /// </summary>
        public static List<ApointmentOnWeekCalendarViewModel> FixChildOverlaping(IEnumerable<ApointmentOnWeekCalendarViewModel> appointments, out int colCount)
        {
            columnCount = 1;

            // The sequence is enumerated three times, so it must yield the same objects on each
            // pass or this reset is lost.
            foreach (ApointmentOnWeekCalendarViewModel item in appointments)
            {
                item.MoveToX(0);
                item.SetWidth(1);
            }

            List<ApointmentOnWeekCalendarViewModel> newList = new List<ApointmentOnWeekCalendarViewModel>();

            foreach (ApointmentOnWeekCalendarViewModel item in appointments.OrderBy(a => a.TimeRange.From))
            {
                Allocate(newList, item);
            }

            // Widening runs only after all appointments are placed, so each one grows against the
            // final layout.
            foreach (var item in appointments.OrderBy(a => a.TimeRange.From))
            {
                MaximizeWidth(newList, item);
            }

            colCount = columnCount;

            return newList;

        }

        private static void Allocate(List<ApointmentOnWeekCalendarViewModel> newList, ApointmentOnWeekCalendarViewModel apointment)
        {
            if (!newList.Where(a => apointment.IsOverlaping(a)).Any())
            {
                newList.Add(apointment);
                return;
            }

            bool result = false;
            // Tries the existing columns from the left, and the first with no collision wins: with
            // two columns and column 0 taken, the appointment lands in column 1.
            for (int i = 0; i < columnCount; i++)
            {
                apointment.MoveToX(i);

                if (!apointment.IsOverlaping(newList))
                {
                    TryAdd(newList, apointment);
                    result = true;
                    break;
                }
            }

            // Every existing column collides, so a new column is opened on the right and the
            // appointment goes there.
            if (!result)
            {
                columnCount++;
                apointment.MoveToX(columnCount - 1);
                TryAdd(newList, apointment);
            }
        }

        private static void MaximizeWidth(List<ApointmentOnWeekCalendarViewModel> apointments, ApointmentOnWeekCalendarViewModel apointment)
        {
            while (apointment.Rectangle.Right < columnCount)
            {
                apointment.AddToWidth(1);

                // The appointment is left out of the comparison so it cannot collide with itself;
                // on the first collision the last step is undone.
                if (apointment.IsOverlaping(apointments.Except(new ApointmentOnWeekCalendarViewModel[] { apointment })))
                {
                    apointment.AddToWidth(-1);
                    return;
                }
            }
        }

        /// <summary>
        /// Adds only when nothing already placed collides, and reports whether it added; Allocate
        /// ignores the result.
        /// </summary>
        private static bool TryAdd(List<ApointmentOnWeekCalendarViewModel> newList, ApointmentOnWeekCalendarViewModel apointment)
        {
            if (!apointment.IsOverlaping(newList))
            {
                newList.Add(apointment);
                return true;
            }

            return false;
        }
    }
}
