using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TestChamber
{
    /// <summary>
    /// Plays the music on repeat while GlobalShare.Music is on, and fades it out.
    /// </summary>
    public class Ghettoblaster
    {
        Song song;
        float volume = 1f;
        float fadeTime;
        float fadeLeft;

        public Ghettoblaster(ContentManager content)
        {
            song = content.Load<Song>("Music/music");
            MediaPlayer.IsRepeating = true;
        }

        /// <summary>
        /// Starts the music unless it is off or already playing.
        /// </summary>
        public void Play()
        {
            if (fadeLeft > 0)
                Stop();
            if (GlobalShare.Music && MediaPlayer.State != MediaState.Playing)
                MediaPlayer.Play(song);
        }

        public void Stop()
        {
            fadeLeft = 0;
            MediaPlayer.Stop();
            MediaPlayer.Volume = volume;
        }

        /// <summary>
        /// Lowers the volume to silence over the given time, then stops.
        /// </summary>
        public void FadeOut(float seconds)
        {
            if (fadeLeft <= 0)
                volume = MediaPlayer.Volume;
            fadeTime = fadeLeft = seconds;
        }

        public void Update(GameTime gameTime)
        {
            if (fadeLeft <= 0)
                return;

            fadeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (fadeLeft > 0)
                MediaPlayer.Volume = volume * fadeLeft / fadeTime;
            else
                Stop();
        }
    }
}
