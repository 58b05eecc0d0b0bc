// What a HelpContentScreen shows: a help topic, the privacy policy or the terms of use.
public enum HelpContentScreenViewKind
{
    HELP,
    PRIVACY_POLICY,
    TERM_OF_USE
}
