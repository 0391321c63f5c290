namespace UMPSDK
{
	/// <summary>
	/// The spin component of store bullet models: the store's own rotating behaviour, under the
	/// name BulletModelView enables and disables.
	/// </summary>
	public class Spin : StoreBulletRotate
	{
	}
}
