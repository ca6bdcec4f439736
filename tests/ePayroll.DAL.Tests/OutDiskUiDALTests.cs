/*
 * Checks that LoadbyCode turns each OUTDSK_UI row of a code into its own OutDisk. It also checks
 * that LoadComponentValuebyCodeandComponent fills one component's value into the passed object.
 */
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OutDiskUiDALTests
    {
        [Fact]
        public void LoadbyCodeBuildsAnOutDiskPerComponentAndOneComponentsValueLoads()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_UI (CODE, COMPONENT, LABELTEXT, COMPONENTVALUE, COMBOLIST, COMBOVALUE) VALUES "
                + "('BNK', 'TXT2', 'Ref', 'R1', NULL, NULL), ('BNK', 'CBO1', 'Type', 'T', 'Salary;Bonus', 'S;B'), ('OTH', 'TXT1', 'X', 'X', NULL, NULL)");
            OutDiskUiDAL dal = new OutDiskUiDAL();
            OutDisk outDisk = new OutDisk();
            outDisk.Code = "BNK";

            Assert.True(dal.LoadbyCode(outDisk, out List<OutDisk> outDisks, dbconn));

            // The two BNK rows give two objects, CBO1 before TXT2 even though they were inserted
            // the other way. COMPONENT maps to Component.CODE and COMPONENTVALUE to
            // Component.Description. COMBOVALUE maps to Combo.CODE and COMBOLIST to
            // Combo.Description.
            Assert.Equal(2, outDisks.Count);
            Assert.Equal("BNK", outDisks[0].Code);
            Assert.Equal("CBO1", outDisks[0].Component.CODE);
            Assert.Equal("T", outDisks[0].Component.Description);
            Assert.Equal("Type", outDisks[0].LabelText);
            Assert.Equal("S;B", outDisks[0].Combo.CODE);
            Assert.Equal("Salary;Bonus", outDisks[0].Combo.Description);
            Assert.Equal("TXT2", outDisks[1].Component.CODE);
            outDisk.Component.CODE = "TXT2";
            // Code and Component.CODE together pick the row, and its COMPONENTVALUE R1 is written
            // into Component.Description.
            Assert.True(dal.LoadComponentValuebyCodeandComponent(ref outDisk, dbconn));
            Assert.Equal("R1", outDisk.Component.Description);
        }
    }
}
