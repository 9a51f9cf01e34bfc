/*
 * Describes a resource to acquire: subclasses give its pool uid, asset URIs and builder;
 * Prototyped turns on pooling, and Active sets the delivered object's state.
 */
namespace Game.Core.Res
{
	public abstract class ResSpecBase
	{
		public int Type
		{
			get;
			private set;
		}

		public bool Prototyped
		{
			get;
			set;
		}

		public bool Active
		{
			get;
			set;
		}

		public ResSpecBase(int type)
		{
			this.Type = type;
			this.Prototyped = false;
			this.Active = false;
		}

		public abstract string GetUid();

		public abstract Game.Core.Asset.AssetUri[] GetUris();

		public abstract ResBuilderBase GetBuilder();
	}
}
