using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends on channel 1 about sixty times a second, in step with the FixedUpdate calls that transmit.
/// </summary>
[NetworkSettings (channel = 1,sendInterval = 0.0166666f)]
public class MyNetworkTransform : NetworkBehaviour {
	
	//Syncronized variables
	public Vector3 syncPos = Vector3.zero;
	public Quaternion syncRotation = Quaternion.identity;
	public Vector3 syncSpeed = Vector3.zero;
	
	//Local Settings
	protected float LerpRateTranslation = 7; //rate of lerp, how quickly to catch up to the latest position update. 10 is smoother, but slower to catch up
	protected float NormalLerpRateTranslation = 15;
	protected float FasterLerpRateTranslation = 50;
	protected float LerpRateRotation = 10; //rate of lerp, how quickly to catch up to the latest angle update. snappy.
	protected float NormalLerpRateRotation = 15;
	protected float FasterLerpRateRotation = 50;
	protected float NormalLerpSpeed = 15;
	protected float FasterLerpSpeed = 50;
	
	protected float LerpSpeed = 5;
	
	
	protected float threshold = 0.1f;
	protected float thresholdAngle = 0.05f;
	protected float thresholdSpeed = 0.01f;
	private Rigidbody body;
	//internal fields for smoothing algos
	private Transform myTransform;
	//Historical Lerping
	private System.Collections.Generic.List<Vector3> syncPosList = new System.Collections.Generic.List<Vector3>();
	private System.Collections.Generic.List<Quaternion> syncRotList = new System.Collections.Generic.List<Quaternion>();
	private System.Collections.Generic.List<Vector3> syncSpeedList = new System.Collections.Generic.List<Vector3>();
	protected float closeThresholdTranslation = .4f;
	protected float closeThresholdRotation = .4f;
	protected float closeThresholdSpeed = .4f;
	
	// extension to use built in historical lerping
	public Vector3 lastPosition;
	public Quaternion lastRotation;
	public Vector3 lastSpeed;
	public bool useHistoricalLerping = false;
	
	// Use this for initialization
	void Awake () {
		body = GetComponent<Rigidbody>();
		LerpRateTranslation = NormalLerpRateTranslation;
		LerpRateRotation = NormalLerpRateRotation;
		myTransform = transform;
		lastPosition = myTransform.position;
		lastRotation = myTransform.rotation;
		lastSpeed = body.velocity;

	}

	void Start() {



	}
	/// <summary>
	/// Copies smooth toward the last received state and the local player transmits; the
	/// isLocalPlayer checks keep these from overlapping on one object.
	/// </summary>
	void FixedUpdate(){
        
        LerpPosition();
		TransmitPosition ();
	}
	
	void LerpPosition() {
		if (!isLocalPlayer){
			if(useHistoricalLerping){
				HistoricalLerping();
			}else{
				OrdinaryLerping();

			}
		}
		
	}

	[Command]
	void CmdProvideDataToServer(uint pos,int angle, uint speed) {
		// The server only relays, so every client, the sender included, gets the packed state
		// back.
		RpcProvideDataToServer (pos,angle,speed);
	}
	//Sends data to server. Rpc to all clients.
	[ClientRpc]
    void RpcProvideDataToServer(uint pos,  int angle, uint speed){
        // Only x and z travel in the packed uint; y is kept from the local transform, so height is
        // never synced.
        syncPos = DecodeVector2FromUint (pos, transform.position.y);
		// Yaw arrives as hundredths of a degree, e.g. 90.25 degrees is sent as 9025.
		syncRotation = Quaternion.Euler(0,angle/100f, 0);
		syncSpeed = DecodeVector2FromUint(speed,0);
		// These calls only queue or store values when historical lerping is on for a copy;
		// otherwise the fields set above are all OrdinaryLerping reads.
		OnChangeSyncPos(syncPos);
		OnChangeSyncRot(syncRotation);
		OnChangeSyncSpeed(syncSpeed);
    }
	[ClientCallback]
	void TransmitPosition(){
		if(NetworkClient.active){
			if (isLocalPlayer) 
			{
				uint pos = ConvertVector3InUint(myTransform.position);
                uint speed = ConvertVector3InUint(body.velocity);
				// Only the y euler angle is sent, so pitch and roll on copies are always zero.
				CmdProvideDataToServer (pos, (int)(myTransform.rotation.eulerAngles.y * 100f), speed);
				lastPosition = myTransform.position;
				lastRotation = myTransform.rotation;
				lastSpeed = body.velocity;
			}
		}
	}
	public void SendData(){
		//send data to the server
		if(isLocalPlayer)
		{
			uint pos = ConvertVector3InUint(myTransform.position);
			uint speed = ConvertVector3InUint(body.velocity);
			CmdProvideDataToServer (pos,(int)(myTransform.rotation.eulerAngles.y * 100f),speed);
		}
		// Runs on every machine, not just the owner, and snaps the sync targets to the current
		// state so copies stop pulling toward old data.
		syncPos = lastPosition = myTransform.position;
		syncRotation = lastRotation = myTransform.rotation;
		syncSpeed = lastSpeed = body.velocity;
	}
	
	void OrdinaryLerping(){

		// Moving a fraction of fixedDeltaTime times the rate each step, e.g. 0.02 * 15 = 0.3,
		// closes about 30% of the gap per step.
		body.MovePosition(Vector3.Lerp(myTransform.position, syncPos, Time.fixedDeltaTime * LerpRateTranslation));
		body.MoveRotation(Quaternion.Lerp(myTransform.rotation, syncRotation, Time.fixedDeltaTime * LerpRateRotation));
		body.velocity = Vector3.Lerp(body.velocity, syncSpeed, Time.deltaTime * LerpSpeed);
		
		
	}
	
	/// <summary>
	/// Replays received states in order, one per physics step; if the three queues fall out of step
	/// it waits until all hold at least one entry.
	/// </summary>
	void HistoricalLerping(){
		if (syncPosList.Count == 0 || syncRotList.Count == 0 || syncSpeedList.Count == 0)
			return;

		body.MovePosition(syncPosList[0]);
		body.MoveRotation(syncRotList[0]);
		body.velocity = syncSpeedList[0];

		syncPosList.RemoveAt (0);
		syncRotList.RemoveAt (0);
        syncSpeedList.RemoveAt(0);

        // With two or more samples still queued the copy has fallen behind, so the faster rate is
        // picked.
        LerpSpeed = syncSpeedList.Count < 2 ? NormalLerpSpeed : FasterLerpSpeed;
		
	}
	
	
	
	void OnChangeSyncRot(Quaternion rotation){
		if (useHistoricalLerping && !isLocalPlayer){
			syncRotList.Add(rotation);
			syncRotation = rotation;
		}
	}

    void OnChangeSyncSpeed(Vector3 speed)
    {
        if (useHistoricalLerping && !isLocalPlayer){
            syncSpeedList.Add(speed);
            syncSpeed = speed;
        }
    }
	
	
	void OnChangeSyncPos(Vector3 position){
		if (useHistoricalLerping && !isLocalPlayer){
			syncPosList.Add(position);
			syncPos = position;
		}
	}




	//Method for encoding a float to an unsigned short
	//Note that the high bit corrosponds to the sign of the original float
	public static ushort ConvertFloatInUshort(float value)
	{
		//Removing the sign
		ushort newValue = (ushort)Mathf.Min(Mathf.Abs(value) * 1000f, 32767f);
		//saving the sign the bit 15
		int signedBit = (Mathf.Sign(value) < 0)? 1 : 0;

		//appending the bit
		return (ushort)(newValue | (signedBit << 15));
	}


	//for saving 2 floats (x, z) in an unsigned int of 32 bit
	//for more floats, you'll have to use longs or
	//send more than one component
	public static uint ConvertVector3InUint(Vector3 vect)
	{
		ushort newFx = ConvertFloatInUshort (vect.x);
		ushort newFz = ConvertFloatInUshort (vect.z);

		// x goes in the high 16 bits and z in the low 16, e.g. x = 1.5, z = -2 gives 1500 << 16 |
		// (0x8000 | 2000).
		return ((uint)newFx << 16) | (uint)newFz;
	}

	//Decode a Vector2 from an unsigned int of 32 bits
	public static Vector3 DecodeVector2FromUint(uint value, float yParameter)
	{			
		ushort signedBitx = (ushort)(value >> 31);
		int signx = (signedBitx == 0)? 1 : -1;
		// Masking off bit 15 of each half removes the sign before scaling back down by 1000.
		ushort newFx = (ushort)((value >> 16)& 0x7FFF);
		float x =  signx * ((float)newFx) / 1000f;

		ushort signedBitz = (ushort)((value & 0xFFFF) >> 15);
		int signz = (signedBitz == 0)? 1 : -1;
		ushort newFz = (ushort)(value & 0x7FFF);
		float z =  signz * ((float)newFz) / 1000f;

		return new Vector3(x, yParameter, z);
	}
}
