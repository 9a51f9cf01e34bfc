namespace Game.Play.Map
{
}
