/// <summary>
/// An interface for defining custom object pools.
/// </summary>
public interface IPool<T> {
	/// <summary>
	/// Fills the pool with a given number of items.
	/// </summary>
	/// <param name="itemCount">The number of items to fill the pool with.</param>
	void Fill(int itemCount);

	/// <summary>
	/// Borrows an item from the pool.
	/// </summary>
	/// <returns>An item borrowed from the pool.</returns>
	T Borrow();

	/// <summary>
	/// Releases an item back into the pool.
	/// </summary>
	/// <param name="item">The item to put back into the pool.</param>
	void Release(T item);
}
