/// <summary>
/// Sprite contract: toggle, move on one or both axes, load an image by index, and refresh.
/// </summary>
public interface IMovableSprite
{
	void Active(bool active);
	void MoveUpdate(float deltaTime, bool force = false);
	void Move(float x, float y);
	void MoveX(float x);
	void MoveY(float y);
	bool LoadImg(int index, bool force = false);
	void Refresh(float deltaTime);
}
