/*
 * Pairs a name with a decimal amount, both set by the constructor and writable afterwards.
 */
using System;




namespace IxbeNo.DE.Mobile.Business.PlugIn.Shop
{
    class PayData
    {

        public string Name { get; set; }
        public Decimal Value { get; set; }


        public PayData(String name, Decimal value)
        {
            Name = name;
            Value = value;
        }

    }


}
