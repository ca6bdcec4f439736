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
            Profile.PayparaRestDay = this;
        }

        // the rest-day setting of its owner profile (the cycle Profile -> PayparaRestDay -> Profile)
        public PayparaRestDay(Profile profile)
        {
            Profile = profile;
        }

        public Profile Profile { get; set; }
        public string ispremiumgrp { get; set; }
        public string restdayfund { get; set; }
        public string restdaynpl { get; set; }
        public string restdayot { get; set; }
        public string restdaytax { get; set; }
    }
}
