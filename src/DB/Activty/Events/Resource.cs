/*
 * Reward that adds count units of one ResourceID to that resource through DB.Resource. Its icon is
 * loaded from the icon_small bundle by resource number, and its hint is the localized resource
 * name.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.Common;

namespace DB.Activty.Events 
{
	public class Resource : PhaseReward
	{
		public readonly ResourceID resourceID;

		public Resource(ResourceID resourceID, int count) : base(EventRewardType.resources, count)
		{
			this.resourceID = resourceID;
		}

		public override void Applay()
		{
			base.Applay();
			var res = DB.Resource.GetResource(this.resourceID);
			res.AddCount(this.count, ResourceSource.unknown);
		}

		public override void SetTexture(TexturedRect target, Label desc)
		{
			desc.SetText("x" + this.count);

			BundleManager.GetBundle("icon_small", delegate(BundleDescriptor bundle)
			{
				// If the bundle has no "res_<id>" texture, the target is left unchanged and only
				// the caption set above is shown.
				var texture = bundle.GetObjectOrNull<UnityEngine.Texture>("res_" + (int)this.resourceID);
				if(texture == null)
					return;

				target.SetTexture(texture).Show();
				// Size follows the texture's pixel size. For example, a texture 380 pixels wide
				// gives 380 / 760 × 0.9 = 0.45.
				target.width = new Unit(texture.width / 760f * 0.9f);
				target.height = new Unit(texture.height / 760f * 0.9f);
			});
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("resource.name." + (int)this.resourceID);
			}
		}
	}
}
