/*
 * Holds only a completion event name string and a static instance field.
 */
using System;
using UnityEngine;


public class IapIOSManager : EventDispatcher
{
    public static String CompleteEventName = "completeIapManagerEvent";
	private static IapIOSManager instance;
}
