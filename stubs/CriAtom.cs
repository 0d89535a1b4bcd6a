// Stand-in for the CRI audio player (a sound device, not rebuilt): it plays nothing and keeps which
// cue and block it was told to play, so that the host can show it.
public class CriAtomSource : UnityEngine.Component {
    public string cueName = "";
    public CriAtomExPlayer player = new CriAtomExPlayer();
    /// <summary>The cue now playing, null when stopped, and its block.</summary>
    public string playing;
    public int block;
    /// <summary>The last cue played by its id (the sound effects), -1 for none.</summary>
    public int lastCueId = -1;

    public CriAtomExPlayback Play() {
        playing = cueName;
        block = player.firstBlock;
        return new CriAtomExPlayback(this);
    }
    public CriAtomExPlayback Play(int cueId) {
        lastCueId = cueId;
        return new CriAtomExPlayback(this);
    }
    public void Stop() { playing = null; }
}

public class CriAtomExPlayer {
    internal int firstBlock;
    public void SetFirstBlockIndex(int index) { firstBlock = index; }
}

public class CriAtomExPlayback {
    readonly CriAtomSource source;
    internal CriAtomExPlayback(CriAtomSource source) { this.source = source; }
    public void SetNextBlockIndex(int index) { source.block = index; }
}
