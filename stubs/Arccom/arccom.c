/* Stand-in for Arccom.dll, the native library of Arcus terminals, which can't be had here. A plain
 * terminal: it keeps the fields set on each context and answers the opcodes ArcusClient sends
 * (1 pay, 2 cancel last, 3 refund, 5 open day, 7 Z report, 8 X report). Payments, cancellations,
 * refunds and Z reports are kept as lines of a journal in the temp folder, so that "cancel last" and
 * the reports work across runs; an operation's id, and a payment's RRN, is its line number. Built by
 * POSManager's build as libArccom.so: gcc -shared -fPIC -o libArccom.so arccom.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FIELDS 32
typedef struct { char key[32]; char *value; } field;
typedef struct { field f[FIELDS]; int n; } itpos;

void *CreateITPos(void) { return calloc(1, sizeof(itpos)); }

void *DeleteITPos(void *obj)
{
    itpos *p = obj;
    for (int i = 0; i < p->n; i++) free(p->f[i].value);
    free(p);
    return NULL;
}

static field *find(itpos *p, const char *key, int add)
{
    for (int i = 0; i < p->n; i++)
        if (strcmp(p->f[i].key, key) == 0) return &p->f[i];
    if (!add || p->n == FIELDS) return NULL;
    snprintf(p->f[p->n].key, sizeof p->f[0].key, "%s", key);
    return &p->f[p->n++];
}

int ITPosSet(void *obj, const char *key, const char *value, int len)
{
    field *f = find(obj, key, 1);
    if (!f) return -1;
    if (len < 0) len = strlen(value);
    free(f->value);
    f->value = strndup(value, len);
    return 0;
}

int ITPosGet(void *obj, const char *key, char *value, int len)
{
    field *f = find(obj, key, 0);
    if (len <= 0) return -1;
    snprintf(value, len, "%s", f && f->value ? f->value : "");
    return f ? 0 : 1;
}

static const char *get(itpos *p, const char *key)
{
    field *f = find(p, key, 0);
    return f && f->value ? f->value : NULL;
}

static void journal_path(char *path, size_t size)
{
    const char *tmp = getenv("TMPDIR");
    snprintf(path, size, "%s/arccom-journal.txt", tmp ? tmp : "/tmp");
}

int ITPosRun(void *obj, int cmd)
{
    itpos *p = obj;
    const char *names[] = {"", "PAYMENT", "CANCEL", "REFUND", "", "OPEN DAY", "", "Z REPORT", "X REPORT"};
    char path[512], line[160], last[32] = "", last_amount[32] = "", kept[32], rrn[128], id[32], slip[1024];
    const char *amount = get(p, "amount"), *currency = get(p, "currency");
    long lines = 0, sum, count[4] = {0}, total[4] = {0};
    int rc = 0, op;

    if (cmd < 1 || cmd > 8 || !names[cmd][0]) return 1;
    /* A journal line: command, amount, RRN. A Z report starts a new day. */
    journal_path(path, sizeof path);
    FILE *fp = fopen(path, "r");
    while (fp && fgets(line, sizeof line, fp)) {
        lines++;
        if (sscanf(line, "%d %ld %31s", &op, &sum, kept) != 3) continue;
        if (op == 7) { memset(count, 0, sizeof count); memset(total, 0, sizeof total); last[0] = 0; continue; }
        if (op < 1 || op > 3) continue;
        count[op]++;
        total[op] += sum;
        if (op == 1) { strcpy(last, kept); snprintf(last_amount, sizeof last_amount, "%ld", sum); }
        if (op == 2) last[0] = 0;
    }
    if (fp) fclose(fp);

    if ((cmd == 1 || cmd == 3) && (!amount || atol(amount) <= 0)) rc = 3;
    else if (cmd == 3 && !get(p, "rrn")) rc = 4;
    else if (cmd == 2 && !last[0]) rc = 5;
    if (cmd == 2 && rc == 0) amount = last_amount;

    snprintf(id, sizeof id, "%012ld", lines + 1);
    snprintf(rrn, sizeof rrn, "%s", cmd == 3 && get(p, "rrn") ? get(p, "rrn") : cmd == 2 ? last : id);
    ITPosSet(p, "response_code", rc ? "100" : "000", -1);
    ITPosSet(p, "text_message", rc == 3 ? "Invalid amount" : rc == 4 ? "RRN required" : rc == 5 ? "No transaction to cancel" : "Approved", -1);
    if (rc == 0 && cmd <= 3) {
        ITPosSet(p, "auth_code", id + strlen(id) - 6, -1);
        ITPosSet(p, "rrn", rrn, -1);
        ITPosSet(p, "transaction_id", id, -1);
    }
    if (cmd == 7 || cmd == 8)
        snprintf(slip, sizeof slip, "%s\nPAYMENTS %ld %ld\nREFUNDS %ld %ld\nCANCELLED %ld %ld\n%s", names[cmd], count[1], total[1],
                 count[3], total[3], count[2], total[2], get(p, "text_message"));
    else
        snprintf(slip, sizeof slip, "%s\nAMOUNT %s %s\nRRN %s\nAUTH %s\n%s", names[cmd], amount ? amount : "-",
                 currency ? currency : "", get(p, "rrn") ? get(p, "rrn") : "-", get(p, "auth_code") ? get(p, "auth_code") : "-",
                 get(p, "text_message"));
    ITPosSet(p, "slip", slip, -1);

    if (rc == 0 && (cmd <= 3 || cmd == 7) && (fp = fopen(path, "a"))) {
        fprintf(fp, "%d %ld %s\n", cmd, cmd <= 3 ? atol(amount) : 0L, cmd <= 3 ? rrn : "-");
        fclose(fp);
    }
    return rc;
}
