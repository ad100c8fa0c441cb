/*
 * Holds one user's filter and segment assignments as flat string slots: ten numbered User_Filter
 * values, ten numbered Segment values, and single control agent, company, LCC, RCC, user and
 * timezone codes.
 */
namespace MelteNo.HelpDesk
{
    public class AccountFilter : BaseCompositePoco
    {
        /// <summary>
        /// Slots 0 to 9 are independent properties, not an indexed collection, so code must name
        /// each slot explicitly.
        /// </summary>
        public string User_Filter_0 { get; set; }
        public string User_Filter_1 { get; set; }
        public string User_Filter_2 { get; set; }
        public string User_Filter_3 { get; set; }
        public string User_Filter_4 { get; set; }
        public string User_Filter_5 { get; set; }
        public string User_Filter_6 { get; set; }
        public string User_Filter_7 { get; set; }
        public string User_Filter_8 { get; set; }
        public string User_Filter_9 { get; set; }
        public string Control_Agent_Name { get; set; }
        public string Control_Agent { get; set; }
        /// <summary>
        /// Company_Code and User_Code are separate from the CompanyCode and UserCode inherited from
        /// BaseCompositePoco; setting one pair leaves the other unchanged.
        /// </summary>
        public string Company_Code { get; set; }
        public string LCC_Code { get; set; }
        public string RCC_Code { get; set; }
        public string User_Code { get; set; }
        public string Timezone { get; set; }
        public string Segment_0 { get; set; }
        public string Segment_1 { get; set; }
        public string Segment_2 { get; set; }
        public string Segment_3 { get; set; }
        public string Segment_4 { get; set; }
        public string Segment_5 { get; set; }
        public string Segment_6 { get; set; }
        public string Segment_7 { get; set; }
        public string Segment_8 { get; set; }
        public string Segment_9 { get; set; }
    }
}
