/*
 * Implements IMessage as a plain container for code, information, type, source, direction, target,
 * display flag and solution. String fields start as null, the enum fields start at their zero
 * value and Display starts false.
 */
namespace MelteNo.HelpDesk
{
	public class Message : IMessage
	{
		string _Code = null;
		string _Information = null;
		MessageType _Type;
		string _Source = null;
		DirectionType _Direction;
		string _Target = null;
		bool _Display;
		string solution;

		public DirectionType Direction {
			get { return _Direction; }
			set { _Direction = value; }
		}

		public string Target {
			get { return _Target; }
			set { _Target = value; }
		}

		public string Code {
			get { return _Code; }
			set { _Code = value; }
		}

		public string Information {
			get { return _Information; }
			set { _Information = value; }
		}

		public MessageType Type {
			get { return _Type; }
			set { _Type = value; }
		}

		public string Source {
			get { return _Source; }
			set { _Source = value; }
		}

		public bool Display {
			get { return _Display; }
			set { _Display = value; }
		}

		public string Solution {
			get {
				return solution;
			}

			set {
				solution = value;
			}
		}
	}
}
