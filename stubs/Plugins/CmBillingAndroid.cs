// Stand-in for the carrier's billing plugin. No purchase is ever paid here: DoBilling answers the
// named object's method with "index|2", the not-paid code, as the real plugin answers through the
// engine. Only a test's own call to AnswerPaidForTest makes it answer "index|1".
using UnityEngine;

public class CmBillingAndroid
{
	const string NOT_PAID = "2";
	const string PAID = "1";
	static CmBillingAndroid instance;
	bool answerPaid;
	public string lastIndex;

	public static CmBillingAndroid Instance
	{
		get
		{
			if (instance == null)
				instance = new CmBillingAndroid();
			return instance;
		}
	}

	public void AnswerPaidForTest(bool paid)
	{
		answerPaid = paid;
	}

	public void DoBilling(bool useSms, bool repeated, string index, string objectName, string methodName)
	{
		lastIndex = index;
		Debug.Log("[Billing] asks for item " + index);
		GameObject receiver = GameObject.Find(objectName);
		if (receiver != null)
			receiver.SendMessage(methodName, index + "|" + (answerPaid ? PAID : NOT_PAID));
	}

	// The carrier's sound setting.
	public bool IsMusicEnabled()
	{
		return true;
	}

	public void ViewMoreGames()
	{
		Debug.Log("[Billing] the carrier's game list opens");
	}
}
