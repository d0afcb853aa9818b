/*
 * A tool panel for one car placed in a photo studio, with buttons to make the car active, remove
 * it and, in an AR studio, move it. Each button passes the car's binding to the matching method on
 * the studio. The buttons are built later by the base Tool, after this constructor has stored the
 * studio and binding.
 */
using LanteTra.UI;
using DB.Cars;

namespace DB.Environments.PhotoStudio
{

	public class EditCarTool : Tool
	{
		private readonly Studio studio;
		private readonly StudioCarBinding binding;

		public EditCarTool(Studio studio, StudioCarBinding binding)
		{
			this.studio = studio;
			this.binding = binding;

			// Tool's constructor has already run BaseInit, which set width 0.55sh, before these
			// fields were assigned. The studio type can only be checked here, and the width set
			// here replaces that one.
			if(this.studio is AR_Studio)
				this.width = new ScreenHeight(0.55f);
			else
				this.width = new ScreenHeight(0.4f);
		}

		protected override void BaseInit()
		{
			base.BaseInit();
			this.Style("height:0.18sh;width:0.55sh;bottom:0.20sh;center:0px;");
		}

		protected override void CreateContent()
		{
			base.CreateContent();

			Atlas atlas = Atlas.Get("photoStudio");

			// Create Edit button
			var editButton = new TexturedRect()
				.SetSprite(atlas["tools.button.editCar.edit"])
				.Style("left:0.04sh;bottom:0.02sh;width:0.13sh;height:0.13sh;")
				.AppendTo(this);
			
			//Create car Remove button
			var removeBtn = new TexturedRect()
				.SetSprite(atlas["tools.button.editCar.remove"])
				.Style("right:0.04sh;bottom:0.02sh;width:0.13sh;height:0.13sh;color:#faa;")
				.AppendTo(this);
			
			//Button action
			editButton.onTap+=Edit;
			// Edit, Remove and the AR-only Move button all show the same sprite size, 0.13sh.
			removeBtn.onTap+=Remove;

			if(this.studio is AR_Studio) {
				//Create car Move button
				var move = new TexturedRect()
					.SetSprite(atlas["tools.button.editCar.move"])
					.Style("center:0.0sh;bottom:0.02sh;width:0.13sh;height:0.13sh;color:#afa;")
					.AppendTo(this);
				
				//Button action
				move.onTap+=Reposition;
			}
		}

		void Edit(Element pSender, Event pEvent)
		{
			studio.SetActiveCar(binding);
		}

		void Reposition(Element pSender, Event pEvent)
		{
			studio.RepositionCar(binding);
		}

		void Remove(Element pSender, Event pEvent)
		{
			UnityEngine.Debug.Log("Remove tap "+binding.car.prefab.model);

			studio.RemoveCar(binding);
			// The method group resolves to the parameterless Remove inherited from Tool. The
			// panel's own removal is queued until after the current update, once the studio has
			// dropped the car.
			LanteTra.Application.ExecuteAfterUpdate(Remove);
		}
	}
}
