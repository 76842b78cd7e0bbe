/*
 * Lists the ten pages the app can show, from Home to Models.
 */
namespace Zalnovan {
public enum Page { Home, Horse, Rider, Stable, Training, Events, Riding, Results, Settings, Models }
}
