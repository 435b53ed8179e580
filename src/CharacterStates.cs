/// <summary>
/// Two parallel enums that number the same five movement states, idle through jumping.
/// </summary>
public enum CharacterState {
	Idle = 0,
	Walking = 1,
	Trotting = 2,
	Running = 3,
	Jumping = 4,
}

public enum PickupCharacterState {
	Idle = 0,
	Walking = 1,
	Trotting = 2,
	Running = 3,
	Jumping = 4,
}
