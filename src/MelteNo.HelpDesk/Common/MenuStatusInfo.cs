/*
 * Pairs a from and a to value for two status codes, the status and the internal status, each held
 * as a ReferenceCodes object with plain get/set and no check that the pair differ.
 */
namespace MelteNo.HelpDesk
{
	public class MenuStatusInfo : BaseCompositePoco
	{
		ReferenceCodes statusFrom;
		ReferenceCodes statusTo;
		ReferenceCodes internalStatusFrom;
		ReferenceCodes internalStatusTo;

		public ReferenceCodes InternalStatusTo {
			get {
				return internalStatusTo;
			}

			set {
				internalStatusTo = value;
			}
		}

		public ReferenceCodes InternalStatusFrom {
			get {
				return internalStatusFrom;
			}

			set {
				internalStatusFrom = value;
			}
		}

		public ReferenceCodes StatusTo {
			get {
				return statusTo;
			}

			set {
				statusTo = value;
			}
		}

		public ReferenceCodes StatusFrom {
			get {
				return statusFrom;
			}

			set {
				statusFrom = value;
			}
		}
	}
}
