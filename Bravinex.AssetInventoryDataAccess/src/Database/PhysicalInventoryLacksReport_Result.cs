/*
 * Row type for the lacks report, with helpers that turn a nullable purchase value into a number
 * and into display text.
 */
namespace Bravinex.AssetInventoryDataAccess.Database
{
    using System;
    
    public class PhysicalInventoryLacksReport_Result
    {
        /// <summary>
        /// Returns 0 when PurchaseGrossValue is null, so the display property never fails on a
        /// missing value.
        /// </summary>
        public double _PurchaseGrossValue
        {
            get
            {
                if(!PurchaseGrossValue.HasValue)
                    return 0;
                return PurchaseGrossValue.Value;
            }
        }
        /// <summary>
        /// Uses the "N" format with the current culture; for example, 1234.5 shows as "1,234.50"
        /// under en-US, and a null value shows as "0.00".
        /// </summary>
        public string PurchaseGrossValueDisplay
        {
            get
            {
                return _PurchaseGrossValue.ToString("N");
            }
        }

        public string ResourceTypeName { get; set; }
        public string ResourceName { get; set; }
        public string ResourceInventoryNo { get; set; }
        public string Localization2 { get; set; }
        public string Localization3 { get; set; }
        public Nullable<double> PurchaseGrossValue { get; set; }
        public int Inventoried { get; set; }
        public string Comment { get; set; }
    }
}
