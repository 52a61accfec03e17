using System;
using System.Collections.Generic;

/// <summary>
/// Words shown one after another: each waits its delay in real time, is displayed, and the next
/// one starts waiting once it has completed. After the last word the sequence starts over when it
/// loops, and otherwise is finished and calls OnComplete. Setting finished stops it.
/// </summary>
public class MindControlSequence
{
    public List<MindControlWord> words = new List<MindControlWord>();
    public bool finished;
    public bool loop;
    public Action OnComplete;

    private int current;
    private float waited;
    private MindControlWord shown;

    public MindControlWord AddWord(string word, float delay)
    {
        MindControlWord mindControlWord = new MindControlWord(this, word, delay);
        words.Add(mindControlWord);
        return mindControlWord;
    }

    public void Update(float deltaTime)
    {
        if (finished)
        {
            return;
        }
        if (shown != null)
        {
            // Words cleared from the list while showing leave the sequence to start again from the
            // first word it holds.
            if (words.Contains(shown))
            {
                return;
            }
            shown = null;
            current = 0;
        }
        if (current >= words.Count)
        {
            current = words.Count;
            return;
        }
        waited += deltaTime;
        MindControlWord word = words[current];
        if (waited < word.delay)
        {
            return;
        }
        waited = 0f;
        shown = word;
        // A word can call OnComplete more than once (once per line); only its first call counts.
        word.OnComplete = () => WordCompleted(word);
        word.Display();
    }

    private void WordCompleted(MindControlWord word)
    {
        if (finished || shown != word)
        {
            return;
        }
        shown = null;
        current++;
        if (current < words.Count)
        {
            return;
        }
        if (loop)
        {
            current = 0;
            return;
        }
        finished = true;
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
