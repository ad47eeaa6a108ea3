/// <summary>
/// Three-member enum with implicit values 0, 1 and 2 in declared order.
/// </summary>
public enum AN_InAppType {
	Consumable,
	NonConsumable,
	Subscription
}
