/*
 * Shows a connection error on this object's Text. It starts hidden at zero scale, then each frame
 * polls the Bluetooth, USB and TCP singletons and reveals itself with the message for any positive
 * code. initerror zeroes only the Bluetooth and USB codes.
 */
using UnityEngine.UI;
using UnityEngine;

public class ErrorManager : MonoBehaviour
{
	private Text zonetexe;

	private void Start()
	{
		zonetexe = gameObject.GetComponent<Text>();
		zonetexe.text = "";
		transform.localScale=new Vector3(0, 0, 0);
	}

	// Update is called once per frame
	void Update()
	{
		if (BluetoothConnect.Instance != null )
		{
			if (BluetoothConnect.Instance.errormessage > 0)
			{
				transform.localScale = new Vector3(1, 1, 1); 
				zonetexe.text = Errocode2Mess(BluetoothConnect.Instance.errormessage);
			}
		}

		if(UsbMclibConnect.Instance != null)
		{
			if (UsbMclibConnect.Instance.errormessage > 0 ) { 
				transform.localScale = new Vector3(1, 1, 1); 
				zonetexe.text = Errocode2Mess(UsbMclibConnect.Instance.errormessage);
			}
		}

		// Checks run in this order, so when several links report errors, the TCP message is the
		// one shown.
		if (TCPconnect.Instance != null)
		{
			if (TCPconnect.Instance.errormessage > 0)
			{
				transform.localScale = new Vector3(1, 1, 1);
				zonetexe.text = Errocode2Mess(TCPconnect.Instance.errormessage);
			}
		}

	}

	private string Errocode2Mess(int code)
	{
		string lemessage;
		switch (code)
		{
			case 1:
				lemessage = "Can't connect to the plate";
				break;
            case 2:
                    lemessage = "Plate and distributor don't match";
                    break;
            // Codes other than 1 and 2 leave the shown panel with empty text.
            default:
				lemessage = "";
				break;
		}

		return lemessage;
	}

    public void initerror()
    {
		if (BluetoothConnect.Instance != null)
		{
			BluetoothConnect.Instance.errormessage = 0;
		}
		if (UsbMclibConnect.Instance != null)
		{
			UsbMclibConnect.Instance.errormessage = 0;
		}
	}
}
