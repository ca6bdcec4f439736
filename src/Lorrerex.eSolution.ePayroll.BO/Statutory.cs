using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Statutory
    {
        public Statutory()
        {
            Company = new Company();
            StatutoryCode = new StatutoryCode();
        }

        public string AGEFROM { get; set; }
        public string AGETO { get; set; }
        public string AgeType { get; set; }
        public Company Company { get; set; }
        public string ControlName { get; set; }
        public string DESCRIPTION { get; set; }
        public string EMPEE1 { get; set; }
        public string EMPEE2 { get; set; }
        public string EMPER1 { get; set; }
        public string EMPER2 { get; set; }
        public string HRDP { get; set; }
        public string ID { get; set; }
        public string INCLUDECODE { get; set; }
        public string MAXSALARY { get; set; }
        public string MINCONTRI { get; set; }
        public string PCB_BY_FORMULA { get; set; }
        public string SALARY1 { get; set; }
        public StatutoryCode StatutoryCode { get; set; }
        public string TYPE1_EE { get; set; }
        public string TYPE1_ER { get; set; }
        public string TYPE2_ER { get; set; }
        public string TYPE3_ER { get; set; }
        public string TransValue { get; set; }
        public string WAGES_FROM { get; set; }
        public string WAGES_TO { get; set; }
    }
}
