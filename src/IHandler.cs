using UnityEngine;
using System.Collections.Generic;

//What an arm (Handler) asks of the machines it takes from and gives to
public interface IHandler {
	List<string> HandlerWantToKnowMyNeeds ();
	void HandlerIsArrivingWithItem ();
	ItemData HandlerAskForItem ();
	ItemData HandlerAskForItem (List<string> destinationNeeds);
	void HandlerWillLeaveWithItem ();
	void HandlerWillLeaveWithItem (ItemData Item);
	void HandlerDidArriveWithItem (ItemData item, Vector3 deliveryPosition, Machinery hndlr);
}
