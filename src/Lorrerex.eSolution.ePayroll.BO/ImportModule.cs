using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ImportModule
    {
        public ImportModule()
        {
            EE_OBJ = new EE_OBJ();
            ET_OBJ = new ET_OBJ();
        }

        public EE_OBJ EE_OBJ { get; set; }
        public ET_OBJ ET_OBJ { get; set; }
    }
}
