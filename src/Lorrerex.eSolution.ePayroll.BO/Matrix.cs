using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Matrix
    {
        public Matrix()
        {
            AxisX = new AxisX();
            AxisY = new AxisY();
            GroupProfileMaster = new GroupProfileMaster();
            RowA = new RowA();
            RowB = new RowB();
        }

        public AxisX AxisX { get; set; }
        public AxisY AxisY { get; set; }
        public string Description { get; set; }
        public GroupProfileMaster GroupProfileMaster { get; set; }
        public string Name { get; set; }
        public RowA RowA { get; set; }
        public RowB RowB { get; set; }
    }
}
