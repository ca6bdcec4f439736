using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployeeMisc
    {
        public EmployeeMisc()
        {
            Employee = new Employee();
        }

        public string AWS_IND { get; set; }
        public string BOOLEAN1 { get; set; }
        public string BOOLEAN10 { get; set; }
        public string BOOLEAN11 { get; set; }
        public string BOOLEAN12 { get; set; }
        public string BOOLEAN13 { get; set; }
        public string BOOLEAN14 { get; set; }
        public string BOOLEAN15 { get; set; }
        public string BOOLEAN16 { get; set; }
        public string BOOLEAN17 { get; set; }
        public string BOOLEAN18 { get; set; }
        public string BOOLEAN19 { get; set; }
        public string BOOLEAN2 { get; set; }
        public string BOOLEAN20 { get; set; }
        public string BOOLEAN3 { get; set; }
        public string BOOLEAN4 { get; set; }
        public string BOOLEAN5 { get; set; }
        public string BOOLEAN6 { get; set; }
        public string BOOLEAN7 { get; set; }
        public string BOOLEAN8 { get; set; }
        public string BOOLEAN9 { get; set; }
        public string CHAR1 { get; set; }
        public string CHAR10 { get; set; }
        public string CHAR11 { get; set; }
        public string CHAR12 { get; set; }
        public string CHAR13 { get; set; }
        public string CHAR14 { get; set; }
        public string CHAR15 { get; set; }
        public string CHAR16 { get; set; }
        public string CHAR17 { get; set; }
        public string CHAR18 { get; set; }
        public string CHAR19 { get; set; }
        public string CHAR2 { get; set; }
        public string CHAR20 { get; set; }
        public string CHAR3 { get; set; }
        public string CHAR4 { get; set; }
        public string CHAR5 { get; set; }
        public string CHAR6 { get; set; }
        public string CHAR7 { get; set; }
        public string CHAR8 { get; set; }
        public string CHAR9 { get; set; }
        public string CODE1 { get; set; }
        public string CODE10 { get; set; }
        public string CODE11 { get; set; }
        public string CODE12 { get; set; }
        public string CODE13 { get; set; }
        public string CODE14 { get; set; }
        public string CODE15 { get; set; }
        public string CODE16 { get; set; }
        public string CODE17 { get; set; }
        public string CODE18 { get; set; }
        public string CODE19 { get; set; }
        public string CODE2 { get; set; }
        public string CODE20 { get; set; }
        public string CODE3 { get; set; }
        public string CODE4 { get; set; }
        public string CODE5 { get; set; }
        public string CODE6 { get; set; }
        public string CODE7 { get; set; }
        public string CODE8 { get; set; }
        public string CODE9 { get; set; }
        public DateTime DATE1 { get; set; }
        public DateTime DATE10 { get; set; }
        public DateTime DATE11 { get; set; }
        public DateTime DATE12 { get; set; }
        public DateTime DATE13 { get; set; }
        public DateTime DATE14 { get; set; }
        public DateTime DATE15 { get; set; }
        public DateTime DATE16 { get; set; }
        public DateTime DATE17 { get; set; }
        public DateTime DATE18 { get; set; }
        public DateTime DATE19 { get; set; }
        public DateTime DATE2 { get; set; }
        public DateTime DATE20 { get; set; }
        public DateTime DATE3 { get; set; }
        public DateTime DATE4 { get; set; }
        public DateTime DATE5 { get; set; }
        public DateTime DATE6 { get; set; }
        public DateTime DATE7 { get; set; }
        public DateTime DATE8 { get; set; }
        public DateTime DATE9 { get; set; }
        public string DemeritIndicator { get; set; }
        public Employee Employee { get; set; }
        public string IsIr21 { get; set; }
        public string LastUpdateDate { get; set; }
        public string NUMERIC1 { get; set; }
        public string NUMERIC10 { get; set; }
        public string NUMERIC11 { get; set; }
        public string NUMERIC12 { get; set; }
        public string NUMERIC13 { get; set; }
        public string NUMERIC14 { get; set; }
        public string NUMERIC15 { get; set; }
        public string NUMERIC16 { get; set; }
        public string NUMERIC17 { get; set; }
        public string NUMERIC18 { get; set; }
        public string NUMERIC19 { get; set; }
        public string NUMERIC2 { get; set; }
        public string NUMERIC20 { get; set; }
        public string NUMERIC3 { get; set; }
        public string NUMERIC4 { get; set; }
        public string NUMERIC5 { get; set; }
        public string NUMERIC6 { get; set; }
        public string NUMERIC7 { get; set; }
        public string NUMERIC8 { get; set; }
        public string NUMERIC9 { get; set; }
        public string No_sdf { get; set; }
    }
}
