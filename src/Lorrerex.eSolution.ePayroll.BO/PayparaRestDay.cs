using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PayparaRestDay
    {
        public PayparaRestDay()
        {
            Profile = new Profile();
        }

        public Profile Profile { get; set; }
        public string ispremiumgrp { get; set; }
        public string restdayfund { get; set; }
        public string restdaynpl { get; set; }
        public string restdayot { get; set; }
        public string restdaytax { get; set; }
    }
}
