using UnityEngine;

public static class PlayerProgress {

    [System.Serializable]
    public class WorldMapWorld {
        public string worldName;
        public WorldMapPage[] pages;
    }

    [System.Serializable]
    public class WorldMapPage {
        public string pageName;
        public LevelCard[] levelCards;
    }
}

[System.Serializable]
public class LevelCard {
    public string levelName;
    public Sprite levelArt;
}
