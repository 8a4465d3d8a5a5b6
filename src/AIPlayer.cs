/*
 * Steers one AI-controlled piece. Start picks the team from the object's name, finds the ball's
 * AIScript by its tag, and gives two callbacks to this object's PhysicsComponent. The update
 * callback pushes the piece away from the ball when the rival's force-field power is active. It
 * also applies fixed forces that keep the piece within x ±6.6, and keeps AIRed1 and AIBlue1 on
 * their own side and within y ±2.15. The collision callback stops motion while the team's
 * hold-the-line power is active and the turn flag matches.
 */
using UnityEngine;

public class AIPlayer : MonoBehaviour {

	public const int TEAM_1 = 1;
	public const int TEAM_2 = 2;

	private int team;
	private AIScript ball;

	public bool canceled;

	void Start () {

		// Any name not starting with "AIRed" counts as team 2.
		if (name.StartsWith("AIRed"))
			team = TEAM_1;
		else
			team = TEAM_2;

		ball = GameObject.FindGameObjectWithTag("AI Ball").GetComponent<AIScript>();

		GetComponent<PhysicsComponent>().handler = collisionHandler;
		GetComponent<PhysicsComponent>().physicsUpdate = physicsUpdate;
	}

	private void physicsUpdate (ELVERELPhysicsEngine.ELVERELRigidBody self) {
		Vector2 posAI = self.position;
		ELVERELPhysicsEngine.ELVERELRigidBody ballRigidbody = self.component.engine.getRigidbody(ball.rigidbodyIndex);

		// Each team reacts to the other player's active power: team 1 reads P2's, team 2 reads
		// P1's.
		if (team == TEAM_1) {
			evaulateRivalPower(ball.activePowerP2, self, ballRigidbody);
		} else {
			evaulateRivalPower(ball.activePowerP1, self, ballRigidbody);
		}

		// The force is fixed, not scaled by overshoot; at x = 7 the piece gets a -10 push on each
		// update until it is back inside 6.6.
		if (posAI.x > 6.6) self.component.applyForce(new Vector2(-10, 0));
		else if (posAI.x < -6.6) self.component.applyForce(new Vector2(10, 0));

		if (self.component._name == "AIRed1") {
			if (posAI.x > -4.4) self.component.applyForce(new Vector2(-10, 0));
			if (posAI.y > 2.15) self.component.applyForce(new Vector2(0, -10));
			if (posAI.y < -2.15) self.component.applyForce(new Vector2(0, 10));
		}
		if (self.component._name == "AIBlue1") {
			if (posAI.x < 4.4) self.component.applyForce(new Vector2(10, 0));
			if (posAI.y > 2.15) self.component.applyForce(new Vector2(0, -10));
			if (posAI.y < -2.15) self.component.applyForce(new Vector2(0, 10));
		}
	}

	private void Update () {

	}

	private void evaulateRivalPower (int activePower, ELVERELPhysicsEngine.ELVERELRigidBody self, ELVERELPhysicsEngine.ELVERELRigidBody ballRigidbody) {

		float distance = Vector2.Distance(ballRigidbody.position, self.position);
		// Unit vector pointing from the ball to this piece, so the force below pushes the piece
		// away from the ball.
		Vector2 normal = (self.position - ballRigidbody.position) / distance;
		switch (activePower) {
			case PowerInfo.FORCE_FIELD:
			if (distance < 2f) {
				self.component.applyForce(normal * 20);
			}
			break;
		}
	}

	private void collisionHandler (ELVERELPhysicsEngine.ELVERELRigidBody self, ELVERELPhysicsEngine.ELVERELRigidBody other) {

		// && binds tighter than ||, so there are two cases: team 1 with P1's power while turnP1 is
		// false, or team 2 with P2's power while turnP1 is true.
		if (team == TEAM_1 && ball.activePowerP1 == PowerInfo.HOLD_THE_LINE && !ball.turnP1 || team == TEAM_2 && ball.activePowerP2 == PowerInfo.HOLD_THE_LINE && ball.turnP1) {
			if (other.component._name == "AIBall")
				other.velocity = Vector2.zero;
			// This piece stops whatever it hit; the other body is stopped only when it is the
			// ball.
			self.velocity = Vector2.zero;
		}

	}
}
