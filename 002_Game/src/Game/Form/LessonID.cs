namespace Game.Form
{
    /// <summary>
    /// Class column of the date table (AM and PM icons, see UICalendar).
    /// </summary>
    public enum LessonID
    {
        Morning = 1,
    }
}
