/*
 * Deals questions per faction without repeats until that faction's supply runs out. Audience and
 * plot questions each get six lists, one per faction, filled from the database on first access
 * without ids already in the current session's RemovedQuestions. Each pull takes a random question
 * out of its list and records its id there. When a list is empty, it is refilled and its ids are
 * removed from RemovedQuestions, starting a new round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class QuestionsPool
{
    private static List<Question>[] _questions;
    private static List<Question>[] _plotQuestions;

    /// <summary>
    /// Built on first access and then kept in the static field, not rebuilt later.
    /// </summary>
    private static List<Question>[] Questions
    {
        get
        {
            if (_questions == null)
            {
                _questions = new List<Question>[6];
                for (int i = 0; i < _questions.Length; i++)
                {
                    GetNewFactionQuestions(ref _questions[i], i, Question.Types.Audience);
                    _questions[i].RemoveAll(q => GameSession.Current.RemovedQuestions.Contains(q.Id));
                }
            }
            return _questions;
        }
    }

    private static List<Question>[] PlotQuestions
    {
        get
        {
            if (_plotQuestions == null)
            {
                _plotQuestions = new List<Question>[6];
                for (int i = 0; i < _plotQuestions.Length; i++)
                {
                    GetNewFactionQuestions(ref _plotQuestions[i], i, Question.Types.Plot);
                    _plotQuestions[i].RemoveAll(q => GameSession.Current.RemovedQuestions.Contains(q.Id));
                }
            }
            return _plotQuestions;
        }
    }

    public static Question PullNewQuestion(int factionId, Question.Types type = Question.Types.Audience)
    {
        if (type == Question.Types.Audience)
        {
            // Passing the array slot by ref lets a refill replace the cached list for that
            // faction.
            return PullNewQuestion(ref Questions[factionId], factionId, type);
        }
        else
        {
            return PullNewQuestion(ref PlotQuestions[factionId], factionId, type);
        }
    }

    private static void GetNewFactionQuestions(ref List<Question> questions, int factionId, Question.Types type)
    {
        questions = DataBase.Instance.Questions.Where(q => q.FactionId == factionId && q.Type == type).ToList();
    }

    private static Question PullNewQuestion(ref List<Question> questions, int factionId, Question.Types type)
    {
        if (questions.Count == 0)
        {
            GetNewFactionQuestions(ref questions, factionId, type);
            // Clears this faction's ids from the removed set. With RemovedQuestions [3, 7, 12] and
            // a refilled list holding ids 7 and 12, ids is [7, 12] and RemovedQuestions becomes
            // [3].
            var ids = GameSession.Current.RemovedQuestions.Join(questions, i => i, q => q.Id, (i, q) => i).ToArray();
            GameSession.Current.RemovedQuestions = GameSession.Current.RemovedQuestions.Where(i => !ids.Contains(i)).ToList();
        }
        Question question;
        if (questions.Count == 1)
        {
            question = questions[0];
        }
        else
        {
            question = questions[Help.Random.Next(questions.Count)];
        }

        // Removing the question from the list and recording its id prevents a repeat within this
        // round and after the lists are rebuilt.
        questions.Remove(question);
        GameSession.Current.RemovedQuestions.Add(question.Id);
        return question;
    }

    public static Question GetQuestionById(int id)
    {
        // First throws InvalidOperationException when no question has this id.
        return DataBase.Instance.Questions.Where(q => q.Id == id).First();
    }
}
