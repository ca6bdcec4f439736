using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Monetary
    {
        public Monetary()
        {
            Bank = new Bank();
            User = new User();
        }

        public Bank Bank { get; set; }
        public double CashAmount { get; set; }
        public double ChequeAmount { get; set; }
        public string Fifty { get; set; }
        public string FiftyCent { get; set; }
        public string Five { get; set; }
        public string FiveCent { get; set; }
        public string Hundred { get; set; }
        public double NegativeAmount { get; set; }
        public string One { get; set; }
        public string OneCent { get; set; }
        public string Ten { get; set; }
        public string TenCent { get; set; }
        public double TotalAmount { get; set; }
        public double TtAmount { get; set; }
        public string TwentyCent { get; set; }
        public string Two { get; set; }
        public User User { get; set; }

        public Monetary(Bank bank)
            : this()
        {
            Bank = bank;
        }
    }
}
