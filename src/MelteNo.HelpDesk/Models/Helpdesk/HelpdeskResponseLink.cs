using System;

namespace MelteNo.HelpDesk.Models.Helpdesk
{
    // A response of one call linked to another call.
    [Serializable()]
    public class HelpdeskResponseLink : BaseCompositePoco
    {
        /// <summary>
        /// HelpdeskKey and ResponseKey name the response; the Linked pair names the other call.
        /// </summary>
        public decimal HelpdeskKey { get; set; }
        public decimal ResponseKey { get; set; }
        public decimal LinkedHelpdeskKey { get; set; }
        public string LinkedHelpdeskID { get; set; }
    }
}
