/*
 * Plain data holder with public fields and no behaviour: a presence flag, start and stop times
 * kept both as separate parts and as DateTime values, plus size, count, rate, duration and offset
 * values.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Rpy2Csv
{
    internal class Directory
    {
        public bool isPresent;
        public short startYear;
        public char startDay, startMonth, startHours, startMinutes;
        public short stopYear;
        public char stopDay, stopMonth, stopHours, stopMinutes;
        public float vNom;
        public int fileSize, recordCount, sizeRec;
        public short wiring;
        public int rateRec;
        public uint effectiveDuration;
        public DateTime start, stop, cdt;
        public uint startOffset, offset;
    }
}
