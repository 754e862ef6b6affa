/*
 * Test hook that passes the serialized statistics, settings and sentence assets to StoryBuilder
 * and writes the story, then the header, into two UI Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryBuilderTester : MonoBehaviour
{
    [SerializeField]
    private StatisticsData _gameData;
    [SerializeField]
    private StoryBuilderSettings _settings;
    [SerializeField]
    private StoryBuilderSentences _sentences;
    [SerializeField]
    private Text _headerText;
    [SerializeField]
    private Text _storyText;

    public void GenerateStory()
    {
        _storyText.text = StoryBuilder.GenerateStory(_settings, _sentences, _gameData);
        _headerText.text = StoryBuilder.GenerateHeader(_sentences, _gameData);
    }
}
