/// <summary>
/// Feedback kinds, from nice (zero) up through hit-count tiers to bullsx5.
/// </summary>
public enum FeedbackType
{
    nice,
    great,
    excellent,
    pandaMonium5x,
    pandaMonium,
    bullseye,
    airtime,
    blocked,
    running,
    lucky,
    shotdown,
    hit30,
    hit50,
    hit80,
    hit100,
    hit150,
    bullsx3,
    bullsx5
}
