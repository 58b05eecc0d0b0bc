// Event signatures shared across the game.
public delegate void GenericEventHandler();
public delegate void SenderEventHandler(object sender);
public delegate void IntEventHandler(object sender, int value);
