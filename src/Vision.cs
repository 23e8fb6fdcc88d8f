/*
 * Static helpers for ballistic shots, team player searches and ground-plane geometry.
 * CalculateShootForce finds a launch velocity through a fixed apex height, while
 * CalculateFinalPosition and CalculateHeightAtFinalPosition predict points along such a flight.
 * The vision tests share visionAngle and visionDistanceSQR, and both nearest-player searches build
 * their candidates with GetPlayersIn.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Vision {
		
	public enum SEARCH_TYPE {MY_TEAM,OPPONENT_TEAM,ALL_TEAM};
	public enum SEARCH_ALGORITM {LESS_ANGLE, LESS_DISTANCE,BOTH};
	/// <summary>
	/// Half-angle in degrees; Vector3.Angle is unsigned, so at the default the cone is 90 degrees
	/// wide in total.
	/// </summary>
	public static float visionAngle = 45;
	/// <summary>
	/// Squared distance limit; float.MaxValue means no limit.
	/// </summary>
	public static float visionDistanceSQR = float.MaxValue;

    /// <summary>
    /// maxHeightOffset is used as an absolute apex height, not as a rise above startPosition.
    /// </summary>
    public static Vector3 CalculateShootForce(Vector3 startPosition , ref float time,  Vector3 finalPosition, float maxHeightOffset = 0.6f, float rangeOffset = 0.11f) {

        Vector3 result = new Vector3();

        Vector3 Sfo = new Vector3(finalPosition.x,0,finalPosition.z) - new Vector3(startPosition.x,0,startPosition.z);
        float magnitude = Sfo.magnitude;
        magnitude += rangeOffset;
        Vector3 direction = Sfo.normalized;

        float maxHeight = maxHeightOffset; 
        // Vertical speed to rise to the apex is sqrt(2g·rise), and the signed root gives a
        // downward speed when the start is above the apex. Example: gravity -9.81, start y 0, apex
        // 0.6 gives 11.772 under the root, so vy ≈ 3.43.
        float asq = -2 * Physics.gravity.y * (maxHeight - startPosition.y), ar = Mathf.Sign(asq);
        result.y = ar * Mathf.Sqrt(Mathf.Abs(asq)); 

        // Rise time to the apex; the fall time from apex to finalPosition.y is found the same way
        // below, and the flight time is their sum.
        float bsqi = -2 * (maxHeight - startPosition.y) / Physics.gravity.y, br = Mathf.Sign(bsqi);
        float b = br * Mathf.Sqrt(Mathf.Abs(bsqi));
        // NaN can only come from a 0/0 division here, and a tiny time replaces it.
        if (float.IsNaN(b)) {
            b = 0.0001f;
        }

        float bsqf = -2 * (maxHeight - finalPosition.y) / Physics.gravity.y, brf = Mathf.Sign(bsqf);
        float t = brf * Mathf.Sqrt(Mathf.Abs(bsqf));
        if (float.IsNaN(t)) {
            t = 0.0001f;
        }



        float timC = b + t;
        // For 10 m with both ends at y 0 and apex 0.6, time ≈ 0.35 + 0.35 = 0.70 s and speed ≈
        // 10.11 / 0.70 ≈ 14.45.
        float speed = magnitude / timC;
        result.x = speed * direction.x;
        result.z  = speed * direction.z;

        time = timC;

        return result;
    }

    public static Vector3 CalculateFinalPosition(Vector3 startPosition, Vector3 velocity) {
        Vector3 finalPosition = Vector3.zero;

        // Time to the apex is vy/g; doubling it assumes landing at the start height, and the
        // returned y is 0.
        float difH = (velocity.y / -Physics.gravity.y);
        float totalTimeU = 2 * difH;

        finalPosition.y  = 0;
        finalPosition.x  = startPosition.x + (velocity.x * totalTimeU) ;
        finalPosition.z  = startPosition.z + (velocity.z * totalTimeU) ;

        return finalPosition;
    }

    public static float CalculateHeightAtFinalPosition(Vector3 startPosition, Vector3 velocity, Vector3 finalPosition) {
        Vector3 t_StartPosition = startPosition;
        t_StartPosition.y = 0;

        Vector3 t_FinalPosition = finalPosition;
        t_FinalPosition.y = 0;

        Vector3 t_Velocity = velocity;
        t_Velocity.y = 0;

        // s = so + uot + 0.5at2
        float time = (finalPosition.z - startPosition.z) / velocity.z ;


        // Time comes from the z displacement alone, so velocity.z must be nonzero; height then
        // follows y0 + vy·t + ½·g·t².
        float height = startPosition.y + (velocity.y * time) + (0.5f) * (Physics.gravity.y * time * time);
        return height;
    }

    public static List<BasePlayer> GetPlayersIn(BasePlayer player, SEARCH_TYPE searchType) {
        // A new list on each call; ALL_TEAM lists its own team first, and MY_TEAM includes player
        // itself, which callers skip.
        List<BasePlayer> l_players = new List<BasePlayer>();
        switch (searchType) {
            case SEARCH_TYPE.MY_TEAM:
                l_players.AddRange(player.MyTeam.Players.ToArray());
            break;
            case SEARCH_TYPE.OPPONENT_TEAM:
                l_players.AddRange(player.MyTeam.OpponentTeam.Players.ToArray());
            break;
            case SEARCH_TYPE.ALL_TEAM:
                l_players.AddRange(player.MyTeam.Players.ToArray());
                l_players.AddRange(player.MyTeam.OpponentTeam.Players.ToArray());
            break;
        }
        return l_players;
    }
    public static BasePlayer FindNearestPlayerInFieldVision(BasePlayer player, Vector3 playerForward, SEARCH_TYPE searchType, SEARCH_ALGORITM algoritm=SEARCH_ALGORITM.LESS_DISTANCE) {
        List<BasePlayer> l_players = GetPlayersIn(player, searchType);

        // player itself is returned when no other candidate passes the vision test.
        BasePlayer toReturn = player;
        float angle = float.MaxValue;
        float distSQR = float.MaxValue;
        foreach (BasePlayer item in l_players)
        {
            if (item != player) {
                float l_Angle = 0;
                float l_Distance = 0;
                bool isInVision = IsInVision(player, playerForward, item, ref l_Angle, ref l_Distance);
                if (isInVision) {
                    switch (algoritm) {
                        case SEARCH_ALGORITM.LESS_ANGLE:
                            if (l_Angle < angle) {
                                angle = l_Angle;
                                toReturn = item;
                            }
                        break;
                        case SEARCH_ALGORITM.LESS_DISTANCE:
                            if (l_Distance < distSQR) {
                                distSQR = l_Distance;
                                toReturn = item;
                            }
                        break;
                        case SEARCH_ALGORITM.BOTH:
                            // BOTH keeps a candidate only if it beats the best angle and the best
                            // distance so far: after A (10°, 25) a later B (5°, 30) is rejected.
                            if (l_Angle < angle && l_Distance < distSQR) {
                                angle = l_Angle;
                                distSQR = l_Distance;
                                toReturn = item;
                            }
                        break;
                    }
                }
            }
        }
        return toReturn;
    }

    public static BasePlayer FindNearestPlayer(BasePlayer player, SEARCH_TYPE searchType) {

        List<BasePlayer> l_players = GetPlayersIn(player, searchType);

        BasePlayer toReturn = player;
        float distance = float.MaxValue;
        foreach (BasePlayer item in l_players)
        {
            if (item != player) {
                // Squared distances rank the same as real ones; ties keep the earlier player.
                float l_dist = (player.transform.position - item.transform.position).sqrMagnitude;
                if (l_dist < distance) {
                    distance = l_dist;
                    toReturn = item;
                }
            }
        }
        return toReturn;
    }

    public static bool IsInVision(BasePlayer player, Vector3 PlayerForward, BasePlayer toObserve, ref float Angle, ref float Distance) {

        Vector3 toRet =  toObserve.transform.position - player.transform.position;

        Angle = Vector3.Angle(PlayerForward, toRet);
        Distance = toRet.sqrMagnitude;

        if (Mathf.Abs(Angle) < visionAngle && Distance < visionDistanceSQR) {
            return true;
        }
        else {
            return false;
        }
    }

    public static bool IsInVision(BasePlayer player, Vector3 position) {

        Vector3 toObserve = position;
        // The target is flattened to the player's height, so only the horizontal angle counts and
        // distance is ignored; a point straight above or below counts as visible.
        toObserve.y = player.transform.position.y;
        Vector3 toRet = toObserve - player.transform.position;

        if (toRet == Vector3.zero) {
            return true;
        }


        float Angle = Vector3.Angle(player.transform.forward, toRet);

        if (Mathf.Abs(Angle) < visionAngle) {
            return true;
        }
        else {
            return false;
        }
    }

    public static bool IsInVision(BasePlayer player, Vector3 toObserve, ref float Angle, ref float Distance) {

        Vector3 toRet = (toObserve - player.transform.position);

        // Same test as the first overload, but measured against transform.forward instead of a
        // supplied direction.
        Angle = Vector3.Angle(player.transform.forward, toRet);
        Distance = (toRet).sqrMagnitude;

        if (Angle < visionAngle && Distance < visionDistanceSQR) {
            return true;
        }
        else {
            return false;
        }
    }

    public static T GetTransformMoreNearFromPoint<T>(T[] transforms , Vector3 referencePoint)
        where T: MonoBehaviour
    {
        float minDistance = float.MaxValue;
        // Null for an empty array; among equally near elements the first wins.
        T toRet = null;
        foreach (T go in transforms)
        {
            float t_distanceToZero = (referencePoint - go.transform.position).sqrMagnitude;
            if (t_distanceToZero < minDistance){
                minDistance = t_distanceToZero;
                toRet = go; 
            }
        }
        return toRet;
    }

    public static BasePlayer GetMoreNearAndInfrontOfBall(Team team, BasePlayer excludedPlayer) {
        Vector3 local_ball_pos = team.MyGoal.transform.InverseTransformPoint(team.Field.Ball.transform.position);

        float distance = float.MaxValue;
        // Positions are compared in the goal's local space, and the first entry in list order
        // whose z is below the ball's and is not excludedPlayer is returned.
        for (int i = 0; i < team.PlayersPerDistanceToBall.Count; i++)
        {
            HumanPlayer it = team.PlayersPerDistanceToBall[i] as HumanPlayer;
            Vector3 local_it_pos = team.MyGoal.transform.InverseTransformPoint(it.transform.position);

            if (local_ball_pos.z > local_it_pos.z && it != excludedPlayer)
            {
                return it;
            }
        }
        return null;
    }

	public static bool Intersect(Vector3 P1A, Vector3 P1B, Vector3 P2A, Vector3 P2B, ref Vector3 result) {
		//Slopes (SA and SB)
		float SA, SB, x, y;
		// Lines are infinite and lie in the XZ plane with z as the vertical axis; a slope may be
		// infinite here, but a vertical line's own slope is not used below.
		SA= ((P1B.z -P1A.z)/(P1B.x - P1A.x));
		SB= ((P2B.z -P2A.z)/(P2B.x -P2A.x));
		// A vertical line is solved at its own x instead of through its slope.
		if (P1B.x == P1A.x || P2B.x == P2A.x)
		{
			if (P1B.x == P1A.x && P2B.x == P2A.x)
			{
				// Two vertical lines are parallel or identical, so there is no single crossing
				// point.
				return false;
			}
			if (P1B.x == P1A.x)
			{
				x= P1A.x;
				y= (SB * (x - P2A.x)) + P2A.z;
			}
			else
			{
				x= P2A.x;
				y= (SA * (x - P1A.x)) + P1A.z;
			}
			result.Set(x ,0,y);
			return true;
		}
		// Equal slopes mean parallel or coincident lines, which return false with result left
		// unchanged.
		if (SA != SB)
		{
			//Y intercepts (InA and InB)
			float InA, InB;
			// InA is the second line's intercept and InB the first's. Example: (0,0)-(2,2) and
			// (0,2)-(2,0) give SA 1, SB -1, InA 2, InB 0, so x = 1 and y = 1.
			InA= (P2A.z)-(SB * P2A.x);
			InB= (P1A.z)-(SA * P1A.x);
			//Find X,Y
			x= (InA-InB)/(SA-SB);
			y= (SB * x) + InA;
			//Returns TRUE and X,Y intersection point
			result.Set(x ,0,y);
			return true;
		}
		else{
			//Returns FALSE
			return false;
		}
	}
}
