// Ids of the sound table played by the game.
public static class SoundIndex
{
	public const int Boom = 1004;
	public const int bossHit = 1005;
}
