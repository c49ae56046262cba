/*
 * Event that carries the result of a data request: a success flag, a message, a numeric code and a
 * raw byte payload, each stored as given.
 */
using UnityEngine;

public class DataResponseEvent : GameEvent {
	public bool 			    Succeeded;
	public string 				Message;
	public int				    Code;
	public byte[]				Payload;

	public DataResponseEvent(
		string type, bool succeeded, string message, int code, byte[] payload
	) : base(type) {
		Succeeded = succeeded;
		Message = message;
		Code = code;
		Payload = payload;
	}
};
